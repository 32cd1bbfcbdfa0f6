/*
 * Code-behind for the general settings page, which loads settings into its controls and writes
 * each change to the DataManager view model, the AppUIState singleton, the local database and the
 * service from NemoServiceFactory. InitAppSettingsInfo fills the controls from those stores, and
 * each click or lost-focus handler pushes one setting back. Email binding runs as a chain: a
 * format check, then restBindEmail on success, then the verify window, then the verified state,
 * with mIsModifyEmail carried from the button click to the bind result. Route choice is shared
 * between UpdateServerRouteSelected, which picks the list index from a saved or current route, and
 * RouteChangedEventHandle, which sends the chosen route to the server. Changing the server address
 * raises LogoutClicked and then reinitialises the login window.
 */
using log4net;
using Microsoft.Win32;
using NemoClient.Locator;
using NemoClient.View.Utils;
using NemoClient.ViewModel;
using NemoFramework.Module.RestAPI;
using NemoFramework.Service;
using NemoFramework.Service.Types;
using NemoFramework.Utils.Common;
using System;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using UICommons.Base;
using UICommons.Model;

namespace NemoClient.View
{
    public partial class SettingsGeneralPage : Page
    {
        /// <summary>
        /// Logger named after the page type; only the route and language handlers write errors to
        /// it.
        /// </summary>
        private static ILog log = LogManager.GetLogger(typeof(SettingsGeneralPage).Name);
        public delegate void delLogoutClicked();
        /// <summary>
        /// Raised after a server address change, after Yes in the logout dialog and after Yes in
        /// the proxy window; the handler is null-checked because no subscriber is required.
        /// </summary>
        public event delLogoutClicked LogoutClicked;

        /// <summary>
        /// Route record read by UpdateServerRouteSelected; RouteChangedEventHandle reads its own
        /// local copy instead.
        /// </summary>
        DBServerRouteConfig dbConfig;
        /// <summary>
        /// Profile passed in by onUserProfileChanged and used only to build a default display name,
        /// separate from mUserProfile below.
        /// </summary>
        private UserProfile userProfile = new UserProfile();
        private UserLoginInfo mLoginUserInfo = new UserLoginInfo();
        /// <summary>
        /// Profile taken from AppUIState that drives the email controls; it is written back to
        /// AppUIState when the email is bound or verified.
        /// </summary>
        private UserProfile mUserProfile = new UserProfile();
        /// <summary>
        /// Set to true by the modify button and to false by the verify button, then passed to
        /// EmailVerifyWindow once the bind succeeds.
        /// </summary>
        private Boolean mIsModifyEmail = false;

        /// <summary>
        /// Counts mouse-ups on the server label; every fifth one shows the hidden route panel, and
        /// OnLoaded resets it to zero.
        /// </summary>
        private int mServerTextBlockMouseUpCount = 0;
        /// <summary>
        /// Address text saved when the box gains focus, so it can be restored if the new text fails
        /// validation.
        /// </summary>
        private String oldServerAddress = string.Empty;

        public SettingsGeneralPage()
        {
            InitializeComponent();

            // The page binds to the shared DataManager, so the SoftWareVersion set next is visible
            // to the bindings.
            DataContext = ViewModel.DataManager.GetInstance();
            ViewModel.DataManager.GetInstance().SoftWareVersion = AppUtils.getVersionSpec();
            // For the two customized builds named by these keys, the password change button is
            // hidden.
            if (VersionUtil.CustomerizedKey.Equals(VersionUtil.CASLinkCustomizedName) || VersionUtil.CustomerizedKey.Equals(VersionUtil.RFLinkCustomizedName))
            {
                ModifyPasswdBtn.Visibility = Visibility.Hidden;
            }

            // When the version spec is "private", both the reset-to-default button and the route
            // panel are hidden.
            if (AppUtils.getVersionSpec().Equals("private"))
            {
                btn_reset_default.Visibility = Visibility.Hidden;
                RouteStack.Visibility = Visibility.Hidden;
            }

            // OnLoaded runs on every load, so the click counter and the route request repeat each
            // time the page is shown.
            this.Loaded += (sender, e) => OnLoaded(sender, e);
            this.Unloaded += (sender, e) => SettingsGeneralPage_Unloaded(sender, e);
        }

        private void SettingsGeneralPage_Unloaded(object sender, RoutedEventArgs e)
        {
        }

        /// <summary>
        /// Call before showing the page; it overwrites every control with the stored values, so
        /// unsaved edits in the boxes are lost.
        /// </summary>
        public void InitAppSettingsInfo()
        {
            // init auto answer
            cbAutoAnswer.IsChecked = ViewModel.DataManager.GetInstance().ClientConfigs.enableAutoAnswer;
            // Each of these three checkboxes mirrors a flag in ClientConfigs, which its click
            // handler updates before sending to the server.
            cbCallNoDisturbance.IsChecked = ViewModel.DataManager.GetInstance().ClientConfigs.enableNotDisturbIncall;
            cbCallRecovery.IsChecked = ViewModel.DataManager.GetInstance().ClientConfigs.enableCallRecovery;

            // init auto login info
            mLoginUserInfo = AppUIState.getIntance().LoginUserInfo;
            cbShareAudio.IsChecked = AppUIState.getIntance().EnableContentAudio;
            cbAutoLogin.IsChecked = mLoginUserInfo.AutoLogin;

            // Init Server IP & Port
            DBAddressInfo dbAddress = NemoServiceFactory.getNemoService().dbGetServerAddress();
            // Ports are shown as their integer text, for example 443 as "443"; cloudServer_Click
            // later compares this text with the stored values.
            tbServerAddress.Text = dbAddress.mServerAddress;
            tbHTTPport.Text = dbAddress.mHttpPort.ToString();
            tbHTTPsport.Text = dbAddress.mHttpsPort.ToString();

            // Init Display Name
            this.DisplayNameTB.Text = AppUIState.getIntance().DisplayName;
            // The error hint is cleared because the box now holds the stored, already accepted
            // name.
            this.DisplayNameInputErrorHint.Visibility = Visibility.Hidden;

            // Init Email Control
            this.mUserProfile = AppUIState.getIntance().UserProfile;
            this.tbEmail.Text = this.mUserProfile.email;
            // The email has three states, each showing one button: no email shows Set, an email
            // that is not validated shows Verify, and a validated email shows Modify.
            if (this.mUserProfile.email == null || this.mUserProfile.email.Length <= 0)
            {
                this.verifiedStatusTB.Text = (String)Application.Current.FindResource("generalNotSet");
                this.emailSetBtn.Visibility = Visibility.Visible;
                this.emailVerifyBtn.Visibility = Visibility.Hidden;
                this.emailModifyBtn.Visibility = Visibility.Hidden;
            }
            else
            {
                if (this.mUserProfile.validate == false)
                {
                    this.verifiedStatusTB.Text = (String)Application.Current.FindResource("generalNotVerified");
                    this.emailModifyBtn.Visibility = Visibility.Hidden;
                    this.emailSetBtn.Visibility = Visibility.Hidden;
                    this.emailVerifyBtn.Visibility = Visibility.Visible;
                }
                else
                {
                    this.verifiedStatusTB.Text = (String)Application.Current.FindResource("generalVerified");
                    this.emailModifyBtn.Visibility = Visibility.Visible;
                    this.emailSetBtn.Visibility = Visibility.Hidden;
                    this.emailVerifyBtn.Visibility = Visibility.Hidden;
                }
            }
        }

        /// <summary>
        /// Result of the format check started by the Set, Verify or Modify buttons; on SUCCESS the
        /// email is bound and the UI moves to the not-verified state before the bind result
        /// arrives.
        /// </summary>
        public void onRestCheckRegisterFormatResult(RestAPIResults result)
        {
            if (result == RestAPIResults.SUCCESS)
            {
                NemoServiceFactory.getNemoService().restBindEmail(this.tbEmail.Text);
                this.verifiedStatusTB.Text = (String)Application.Current.FindResource("generalNotVerified");
                this.emailModifyBtn.Visibility = Visibility.Hidden;
                this.emailSetBtn.Visibility = Visibility.Hidden;
                this.emailVerifyBtn.Visibility = Visibility.Visible;
            }
            else
            {
                // Any result other than SUCCESS shows the generic input error, and the buttons
                // stay as they were.
                this.emailInputErrorHint.Text = (String)Application.Current.FindResource("TBEmailInputErrorHint");
            }
        }

        /// <summary>
        /// Only on SUCCESS is the new email stored in the profile and the verify window opened;
        /// ERROR_EMAIL_EXIST shows its own hint, and any other result changes nothing.
        /// </summary>
        public void onRestBindEmailResult(RestAPIResults result)
        {
            if (result == RestAPIResults.SUCCESS)
            {
                this.mUserProfile.email = this.tbEmail.Text;
                AppUIState.getIntance().UserProfile = this.mUserProfile;

                // The main window is dimmed to 0.7 shadow while the non-modal verify window is
                // open, the same as the other dialogs on this page.
                AppUIState.getIntance().SetMainWindowShadow(0.7);
                EmailVerifyWindow emailWindow = new EmailVerifyWindow(this.mIsModifyEmail);
                emailWindow.Owner = AppUIState.getIntance().MainControlWindow;
                emailWindow.Show();
            }
            else if (result == RestAPIResults.ERROR_EMAIL_EXIST)
                this.emailInputErrorHint.Text = (String)Application.Current.FindResource("TBEmailExistErrorHint");
        }

        /// <summary>
        /// Marks the profile as validated and shows only the Modify button, the same state
        /// InitAppSettingsInfo shows for a verified email.
        /// </summary>
        public void onAccessServerValidateMailSuccessed()
        {
            this.mUserProfile.validate = true;
            AppUIState.getIntance().UserProfile = this.mUserProfile;

            this.verifiedStatusTB.Text = (String)Application.Current.FindResource("generalVerified");
            this.emailModifyBtn.Visibility = Visibility.Visible;
            this.emailVerifyBtn.Visibility = Visibility.Hidden;
            this.emailSetBtn.Visibility = Visibility.Hidden;
        }

        public void onUserProfileChanged(UserProfile profile)
        {
            this.userProfile = profile;

            // With an anonymous login the display name is not touched.
            if (!AppUIState.getIntance().mAnonymousLogin)
                setDeskDisplayName();
        }

        /// <summary>
        /// Fills an empty display name from the profile name plus a localized suffix, then sends it
        /// to both the REST call and the service, so both always get the same value.
        /// </summary>
        private void setDeskDisplayName()
        {
            if (AppUIState.getIntance().DisplayName == string.Empty)
                AppUIState.getIntance().DisplayName = userProfile.displayName + (String)Application.Current.FindResource("defaultDisplayName");
            this.DisplayNameTB.Text = AppUIState.getIntance().DisplayName;

            NemoServiceFactory.getNemoService().restSetDisplayName(AppUIState.getIntance().DisplayName);
            NemoServiceFactory.getNemoService().setDisplayName(AppUIState.getIntance().DisplayName);
        }

        private void DisplayNameTB_LostFocus(object sender, RoutedEventArgs e)
        {
            // Nothing runs when the text equals the stored name, so leaving the box without
            // editing sends no update.
            if (!this.DisplayNameTB.Text.Equals(AppUIState.getIntance().DisplayName))
            {
                String displayName = this.DisplayNameTB.Text;

                // The character class rejects any of ; : , = - ( ) @ # * \ [ ] { } and CR, LF or
                // tab; for example "Ann (desk)" fails because of the parentheses.
                Boolean isInvalid = System.Text.RegularExpressions.Regex.IsMatch(displayName, "[\\;\\:\\,\\=\\-\\(\\)\\@\\#*\\\\\\r\\n\\t\\]\\[\\}\\{]+");

                Boolean hasNonSpace = System.Text.RegularExpressions.Regex.IsMatch(displayName, @"[^ ]{1,}");

                // A name of spaces only, or an empty name, is also invalid: "   " has no non-space
                // character, so hasNonSpace is false.
                isInvalid |= (hasNonSpace == false);

                if (isInvalid)
                {
                    // An invalid name only shows the hint; the box keeps the rejected text and the
                    // stored name is unchanged.
                    this.DisplayNameInputErrorHint.Visibility = Visibility.Visible;

                }
                else
                {
                    this.DisplayNameInputErrorHint.Visibility = Visibility.Hidden;
                    AppUIState.getIntance().DisplayName = displayName;
                    setDeskDisplayName();
                }
            }
        }

        /// <summary>
        /// Applies the typed address and ports; if they already match the stored ones nothing
        /// happens, otherwise the user is logged out and the login window is reset.
        /// </summary>
        private void cloudServer_Click(object sender, RoutedEventArgs e)
        {
            DBAddressInfo original = NemoServiceFactory.getNemoService().dbGetServerAddress();

            String serverAddress = this.tbServerAddress.Text;
            String httpPort = original.mHttpPort.ToString();
            String httpsPort = original.mHttpsPort.ToString();

            // The check compares text, so a port typed as "080" against a stored 80 counts as a
            // change and goes on; it is then parsed back to 80.
            if (original.mServerAddress == serverAddress && httpPort == this.tbHTTPport.Text && httpsPort == this.tbHTTPsport.Text)
                return;

            // An empty address falls back to GlobalDefs.ServerHost instead of being saved empty.
            if (serverAddress == null || serverAddress == string.Empty)
                serverAddress = GlobalDefs.ServerHost;

            int port;
            // Text that does not parse as an int uses the standard port instead, for example "abc"
            // becomes 80 for HTTP and 443 for HTTPS; a number is taken as typed, with no range
            // check.
            if (!int.TryParse(this.tbHTTPport.Text, out port))
            {
                port = 80;
            }

            int securePort;
            if (!int.TryParse(this.tbHTTPsport.Text, out securePort))
            {
                securePort = 443;
            }

            DBAddressInfo dbInfo = original;
            dbInfo.mServerAddress = serverAddress;
            dbInfo.mHttpPort = port;
            dbInfo.mHttpsPort = securePort;

            // The new address goes to AppUIState, the database and the live service, in that
            // order, before logout is raised.
            AppUIState.getIntance().AddressInfo = dbInfo;
            NemoServiceFactory.getNemoService().dbUpdateServerAddress(dbInfo);
            NemoServiceFactory.getNemoService().setServerAddress(dbInfo);

            if (LogoutClicked != null)
                this.LogoutClicked();
            
            // Runs after LogoutClicked so the login window starts from the newly saved address.
            AppUIState.getIntance().LoginWindow.InitLoginWindow();
        }

        protected override void OnRender(DrawingContext drawingContext)
        {
            base.OnRender(drawingContext);
        }

        /// <summary>
        /// Sets the route list source, fills the language list only on the first load, picks the
        /// language from the registry and asks the server for route options.
        /// </summary>
        private void OnLoaded(object sender, RoutedEventArgs e)
        {
            mServerTextBlockMouseUpCount = 0;
            ServerRouteList.ItemsSource = AppUIState.getIntance().RouteItemList;
            if (this.LanguageSelectList.ItemsSource == null)
            {
                LanguageSelectList.ItemsSource = AppUIState.getIntance().LanguageList;
            }

            // Registry values map to list indexes as "1" to 0, "2" to 1 and "0" to 2, the reverse
            // of the mapping in the language selection handler; any other value leaves the
            // selection as it is.
            string language = UICommons.Base.Utils.ReadRegedit(Registry.CurrentUser, "SOFTWARE\\Classes\\torrera", "Language");
            if (language.Equals("1"))
            {
                LanguageSelectList.SelectedIndex = 0;
            }
            else if (language.Equals("2"))
            {
                LanguageSelectList.SelectedIndex = 1;
            }
            else if (language.Equals("0"))
            {
                LanguageSelectList.SelectedIndex = 2;
            }

            NemoServiceFactory.getNemoService().restGetRouteOptions();
         
        }

        /// <summary>
        /// Chooses the route list index, first from a route saved for this login name and then from
        /// the server's current site path; index 0 is the fallback whenever neither matches.
        /// </summary>
        public void UpdateServerRouteSelected()
        {

            dbConfig = NemoServiceFactory.getNemoService().dbGetServerRouteInfo();
            String defaultRote = null;
            try
            {
                // The saved route is looked up by login Name. Without an entry for it the record
                // is kept and the server's current site path is used.
                if (dbConfig != null && AppUIState.getIntance().LoginUserInfo != null && dbConfig.mUserSelectedSiteCode.TryGetValue(AppUIState.getIntance().LoginUserInfo.Name, out defaultRote))
                {
                    // The saved route record is deleted after it is read; dbConfig already holds
                    // the copy that is used.
                    NemoServiceFactory.getNemoService().dbDeleteServerRouteInfo();

                }
                else
                {
                    if (!String.IsNullOrEmpty(AppUIState.getIntance().routeOptions.currentSitePathId))
                    {
                        foreach (RouteItem item in AppUIState.getIntance().RouteItemList)
                        {
                            if (item.currentSitePathId.Equals(AppUIState.getIntance().routeOptions.currentSitePathId))
                            {
                                defaultRote = item.currentSitePathId;
                                break;
                            }
                        }
                    }
                }
            }
            catch (Exception)
            {
                // Any exception while reading the saved route clears the choice, which selects
                // index 0 below.
                defaultRote = "";
            }
            if (String.IsNullOrEmpty(defaultRote))
            {
                ServerRouteList.SelectedIndex = 0;
            }
            else
            {
                // For example, with items whose ids are "a" and "b" and a chosen id of "b", index
                // 1 is selected; a chosen id of "c" matches nothing and gives index 0.
                bool isHasValidRoute = false;
                int index = 0;
                foreach (RouteItem item in AppUIState.getIntance().RouteItemList)
                {
                    if (defaultRote.Equals(item.currentSitePathId))
                    {
                        ServerRouteList.SelectedIndex = index;
                        isHasValidRoute = true;
                        break;
                    }
                    index++;
                }
                if (!isHasValidRoute)
                {
                    ServerRouteList.SelectedIndex = 0;
                }

            }
            
        }

        /// <summary>
        /// Hidden trigger for the route panel: clicks 5, 10, 15 and so on show it, and once shown
        /// it stays visible for the rest of the page's life.
        /// </summary>
        private void ServerTextBlockMouseUp(object sender, MouseButtonEventArgs e)
        {
            mServerTextBlockMouseUpCount++;
            if (mServerTextBlockMouseUpCount % 5 == 0)
            {
                if (RouteStack.Visibility != Visibility.Visible)
                {
                    DBServerRouteConfig dbRoute = NemoServiceFactory.getNemoService().dbGetServerRouteInfo();
                    RouteStack.Visibility = Visibility.Visible;
                }
            }
        }

        /// <summary>
        /// Sends the chosen route to the server; index 0 means the default route and any other
        /// index sends that item's currentSitePathId.
        /// </summary>
        private void RouteChangedEventHandle(object sender, SelectionChangedEventArgs e)
        {
            DBServerRouteConfig dbConfig = NemoServiceFactory.getNemoService().dbGetServerRouteInfo();
            // The bounds check stops the list lookups below from running with index -1, for
            // example while the list is empty or being refilled.
            if (ServerRouteList.SelectedIndex >= 0 && ServerRouteList.SelectedIndex < ServerRouteList.Items.Count)
            {
               
                String oldSiteCode = "";
                // The saved route record is handled only when it exists and holds at least one
                // entry.
                if (dbConfig != null && dbConfig.mUserSelectedSiteCode.Count > 0)
                {
                    try
                    {
                        if (dbConfig.mUserSelectedSiteCode != null && AppUIState.getIntance().LoginUserInfo != null)
                        {
                            // Key is the login Name. If there is no entry it throws; the error is
                            // logged, and the route is still applied below.
                            oldSiteCode = dbConfig.mUserSelectedSiteCode[AppUIState.getIntance().LoginUserInfo.Name];
                            // if select a new route ,then clear config file
                            foreach (RouteItem item in AppUIState.getIntance().RouteItemList)
                            {
                                // Selects the first item whose locationOfSiteCode matches the
                                // current one, so if an earlier item shares that code the
                                // selection moves to it.
                                if (item.locationOfSiteCode.Equals(AppUIState.getIntance().RouteItemList[ServerRouteList.SelectedIndex].locationOfSiteCode))
                                {
                                    ServerRouteList.SelectedItem = item;
                                    break;
                                }

                            }
                            NemoServiceFactory.getNemoService().dbDeleteServerRouteInfo();

                        }
                    }
                    catch (Exception ex)
                    {
                        log.Error(ex);
                    }
                }
                // forceSite is sent with an empty value before each route change, whether the
                // default or a chosen route follows.
                NemoServiceFactory.getNemoService().SetJsonConfig("{\"forceSite\":\"\"}");
                if (ServerRouteList.SelectedIndex == 0)
                {
                    NemoServiceFactory.getNemoService().restSetDefaultRouteOption();
                }
                else
                {
                    NemoServiceFactory.getNemoService().restSetRouteSelectedOption(AppUIState.getIntance().RouteItemList[ServerRouteList.SelectedIndex].currentSitePathId);
                }
                // The route's displayName is copied into the network test data so that a later
                // network test can show it.
                NetTestData.GetInstance().CurrentServerRoute = AppUIState.getIntance().RouteItemList[ServerRouteList.SelectedIndex].displayName;
            }
        }

        /// <summary>
        /// Writes a new DBAddressInfo holding only GlobalDefs.ServerHost to all three stores, then
        /// shows its ports as they come from the new object; unlike cloudServer_Click it does not
        /// raise logout.
        /// </summary>
        private void RestoreBtn_Click(object sender, RoutedEventArgs e)
        {
            DBAddressInfo dbAddress = new DBAddressInfo();
            dbAddress.mServerAddress = GlobalDefs.ServerHost;

            NemoServiceFactory.getNemoService().dbUpdateServerAddress(dbAddress);
            NemoServiceFactory.getNemoService().setServerAddress(dbAddress);
            AppUIState.getIntance().AddressInfo = dbAddress;
            this.tbServerAddress.Text = dbAddress.mServerAddress;
            this.tbHTTPport.Text = dbAddress.mHttpPort.ToString();
            this.tbHTTPsport.Text = dbAddress.mHttpsPort.ToString();
        }


        private void cbShareAudio_Click(object sender, RoutedEventArgs e)
        {
            // The checkbox has two states, so IsChecked is never null here and .Value is read
            // directly.
            AppUIState.getIntance().EnableContentAudio = this.cbShareAudio.IsChecked.Value;
        }

        private void cbAutoLogin_Click(object sender, RoutedEventArgs e)
        {
 
            // Turning auto login on also sets StorePassword, but turning it off leaves
            // StorePassword as it was.
            mLoginUserInfo.AutoLogin = this.cbAutoLogin.IsChecked.Value;
            if (this.mLoginUserInfo.AutoLogin)
            {
                mLoginUserInfo.StorePassword = true;
                ViewModelLocator.Instance.LoginVM.IsAutoLogin = true;
            }
            else
            {
                ViewModelLocator.Instance.LoginVM.IsAutoLogin = false;
            }
            AppUIState.getIntance().LoginUserInfo = mLoginUserInfo;

            // The database record is rebuilt from the login info each time, so every click
            // rewrites the stored user, password and date.
            DBLoginUserInfo loginUserInfo = new DBLoginUserInfo();
            loginUserInfo.userID = mLoginUserInfo.Name;
            loginUserInfo.storePassword = mLoginUserInfo.StorePassword;
            loginUserInfo.autoLogin = mLoginUserInfo.AutoLogin;
            loginUserInfo.date = mLoginUserInfo.LoginDate;
            if (mLoginUserInfo.StorePassword)
            {
                // The password is stored only when StorePassword is set, and then in the protected
                // form from PasswordProtection.protect; otherwise an empty string is stored.
                loginUserInfo.password = PasswordProtection.protect(AppUIState.getIntance().LoginPassword);
            }
            else
            {
                loginUserInfo.password = string.Empty;
            }

            NemoServiceFactory.getNemoService().dbUpdateLoginUser(loginUserInfo);
        }

        private void PasswordModifyBtn_Click(object sender, RoutedEventArgs e)
        {
            AppUIState.getIntance().OpenPasswordModifyWindow(true);
        }

        private void SwitchAccountBtn_Click(object sender, RoutedEventArgs e)
        {
            AppUIState.getIntance().SetMainWindowShadow(0.7);
            // A new dialog is created on each click, and its Yes button raises this page's
            // LogoutClicked through LogoutDlgYesClicked.
            LogoutWindow yesNoDialog = new LogoutWindow();
            yesNoDialog.YesClicked += LogoutDlgYesClicked;
            yesNoDialog.Owner = AppUIState.getIntance().MainControlWindow;
            yesNoDialog.Show();
        }

        /// <summary>
        /// Shared handler for the logout dialog and the proxy window, forwarding their Yes to
        /// subscribers of LogoutClicked.
        /// </summary>
        private void LogoutDlgYesClicked()
        {
            if (LogoutClicked != null)
                LogoutClicked();
        }

        /// <summary>
        /// Adds a YesClicked handler to the proxy window. The window is modal and AppUIState drops
        /// it when it closes, so each open gets a new window with one handler.
        /// </summary>
        private void ProxyBtn_Click(object sender, RoutedEventArgs e)
        {
            AppUIState.getIntance().SetMainWindowShadow(0.7);
            ProxySetWindow proxySetWindow = AppUIState.getIntance().ProxySetWindow;
            proxySetWindow.Owner = AppUIState.getIntance().MainControlWindow;
            proxySetWindow.YesClicked += LogoutDlgYesClicked;
            AppUIState.getIntance().OpenProxySetWindow();
        }

        private void NetTestBtn_Click(object sender, RoutedEventArgs e)
        {
            AppUIState.getIntance().SetMainWindowShadow(0.7);
            // A new, non-modal test window is opened on each click, owned by the main window.
            NetTestWindow netTestWindow = new NetTestWindow();
            netTestWindow.Owner = AppUIState.getIntance().MainControlWindow;
            netTestWindow.Show();
        }

        /// <summary>
        /// Starts a format check only when the typed email differs from the profile's email; an
        /// unchanged address clears the error and sends nothing.
        /// </summary>
        private void modifyEmail_Click(object sender, RoutedEventArgs e)
        {
            String email = this.tbEmail.Text;

            // The local check only needs a non-empty text containing "@", for example "a@b"; full
            // validation is left to the server format check.
            if (email.Length <= 0 || email.IndexOf("@") == -1)
            {
                this.emailInputErrorHint.Text = (String)Application.Current.FindResource("TBEmailInputErrorHint");
            }
            else
            {
                this.emailInputErrorHint.Text = "";

                if (this.mUserProfile.email == null || this.mUserProfile.email.Equals(email) == false)
                {
                    // The email is sent as Base64 of its bytes in the system default encoding; the
                    // 0 argument is passed as it stands.
                    Byte[] bytes = Encoding.Default.GetBytes(email);
                    String encodeEmailStr = Convert.ToBase64String(bytes);

                    this.mIsModifyEmail = true;
                    NemoServiceFactory.getNemoService().restCheckRegisterFormat(0, encodeEmailStr);
                }
            }
        }

        /// <summary>
        /// Unlike modify, this always sends the check, even when the email matches the stored one,
        /// so the verification can be sent again.
        /// </summary>
        private void verifyEmail_Click(object sender, RoutedEventArgs e)
        {
            String email = this.tbEmail.Text;
            if (email.Length <= 0 || email.IndexOf("@") == -1)
            {
                this.emailInputErrorHint.Text = (String)Application.Current.FindResource("TBEmailInputErrorHint");
            }
            else
            {
                this.emailInputErrorHint.Text = "";

                Byte[] bytes = Encoding.Default.GetBytes(email);
                String encodeEmailStr = Convert.ToBase64String(bytes);

                this.mIsModifyEmail = false;
                NemoServiceFactory.getNemoService().restCheckRegisterFormat(0, encodeEmailStr);
            }
        }

        private void cbAutoAnswer_Click(object sender, RoutedEventArgs e)
        {
            bool enables = this.cbAutoAnswer.IsChecked.Value;

            // This setting uses "1" and "0", for example {"autoAnswer":"1"} when checked, while
            // the two below use "true" and "false".
            String configJson = "{\"autoAnswer\":\"" + (enables == true ? "1" : "0") + "\"}";

            // The local flag is updated before the request is sent, whatever the request's result.
            ViewModel.DataManager.GetInstance().ClientConfigs.enableAutoAnswer = enables;
            NemoServiceFactory.getNemoService().restSetDeviceConfig(configJson);
        }

        private void cbCallNoDisturbance_Click(object sender, RoutedEventArgs e)
        {
            bool enables = this.cbCallNoDisturbance.IsChecked.Value;

            String configJson = "{\"noDisturbIncall\":\"" + (enables == true ? "true" : "false") + "\"}";

            ViewModel.DataManager.GetInstance().ClientConfigs.enableNotDisturbIncall = enables;
            NemoServiceFactory.getNemoService().restSetDeviceConfig(configJson);
        }

        private void cbCallRecovery_Click(object sender, RoutedEventArgs e)
        {
            bool enables = this.cbCallRecovery.IsChecked.Value;

            String configJson = "{\"enableCallRecovery\":\"" + (enables == true ? "true" : "false") + "\"}";

            ViewModel.DataManager.GetInstance().ClientConfigs.enableCallRecovery = enables;
            NemoServiceFactory.getNemoService().restSetDeviceConfig(configJson);
        }

        /// <summary>
        /// Hover highlight: the border brush swaps between the two named resources on enter and
        /// leave.
        /// </summary>
        private void border_MouseEnter(object sender, MouseEventArgs e)
        {
            // The handler expects a Border sender, because the cast result is used without a null
            // check.
            Border bd = sender as Border;
            bd.BorderBrush = (Brush)FindResource("DefaultBorderOverColor");
        }

        private void border_MouseLeave(object sender, MouseEventArgs e)
        {
            Border bd = sender as Border;
            bd.BorderBrush = (Brush)FindResource("defaultBorderBrush");
        }

        /// <summary>
        /// Index to locale id: 0 maps to "1", 1 to "2" and 2 to "0". Any other index, including -1,
        /// logs an error and changes nothing: -1 is what a page of an earlier main window gets when
        /// the new page's read of AppUIState.LanguageList refills the list they share.
        /// </summary>
        private void LanguageSelectList_OnSelectionChangedChangedEventHandle(object sender, SelectionChangedEventArgs e)
        {
            String localeId = null;
            if (LanguageSelectList.SelectedIndex == 0)
            {
                localeId = "1";
            }
            else if (LanguageSelectList.SelectedIndex == 1)
            {
                localeId = "2";
            }
            else if (LanguageSelectList.SelectedIndex == 2)
            {
                localeId = "0";

            }
            else
            {
                log.Error("switch language  LanguageSelectIndex" + LanguageSelectList.SelectedIndex);
                return;
            }
            AppUIState.getIntance().SwitchLanguage(localeId);
            UpdateLangByManuel();

        }

        /// <summary>
        /// Refreshes text that depends on the language: it asks for route options again and
        /// rewrites only the email status, leaving button visibility unchanged.
        /// </summary>
        private void UpdateLangByManuel()
        {
            NemoServiceFactory.getNemoService().restGetRouteOptions();
            this.mUserProfile = AppUIState.getIntance().UserProfile;

            // Same three-way status choice as in InitAppSettingsInfo, now read from the newly
            // switched resources.
            if (this.mUserProfile.email == null || this.mUserProfile.email.Length <= 0)
            {
                this.verifiedStatusTB.Text = (String)Application.Current.FindResource("generalNotSet");
            }
            else
            {
                if (this.mUserProfile.validate == false)
                {
                    this.verifiedStatusTB.Text = (String)Application.Current.FindResource("generalNotVerified");
                }
                else
                {
                    this.verifiedStatusTB.Text = (String)Application.Current.FindResource("generalVerified");
                }
            }

        }

        /// <summary>
        /// Saves the current text for a possible restore and hides any earlier validation hint.
        /// </summary>
        private void tbServerAddress_GotFocus(object sender, RoutedEventArgs e)
        {
            oldServerAddress = tbServerAddress.Text;
            tbServerValidate.Visibility = Visibility.Hidden;
        }

        private void tbServerAddress_LostFocus(object sender, RoutedEventArgs e)
        {
            // Text that isDomain accepts is kept as typed; any other text shows the hint and
            // restores the address saved on focus.
            if (UICommons.Base.Utils.isDomain(tbServerAddress.Text))
            {

            }
            else
            {
                this.tbServerValidate.Visibility = Visibility.Visible;
                this.tbServerAddress.Text = oldServerAddress;
            }
       }
    }
}
