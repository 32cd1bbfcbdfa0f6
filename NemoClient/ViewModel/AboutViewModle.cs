using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;
using NemoClient.View.Utils;
using NemoFramework.Utils.Common;
using System;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media.Imaging;

namespace NemoClient.ViewModel
{
    public class AboutViewModle : ViewModelBase
    {
        private ICommand mLoadedCommand;

        public AboutViewModle()
        {
            // The RelayCommand is built without a can-execute predicate, so CanExecute is true and
            // the command body always runs here at construction.
            if (LoadedCommand.CanExecute(null))
            {
                LoadedCommand.Execute(null);
            }
        }

        public ICommand LoadedCommand
        {
            get
            {
                // The command is created on first read and then reused, so the constructor and any
                // later binding share the same instance.
                return mLoadedCommand ??
                (mLoadedCommand = new RelayCommand(() =>
                {
                    // Joins the localized "version" resource, a space and the software version; a
                    // resource text V and a software version S give "V S".
                    Version = (string)Application.Current.FindResource("version") + " " + VersionUtil.getSoftwareVersion();
                    // string.Equals is ordinal and case-sensitive, so every key, including the
                    // literal ones below, must match exactly; only the first matching branch
                    // applies.
                    if (VersionUtil.CustomerizedKey.Equals(VersionUtil.RENREDEXCustomizedName))
                    {
                        // FindResource throws when a key is missing from the application
                        // resources, so each resource named in a branch must exist for builds that
                        // take that branch.
                        BusinessLogo = (BitmapImage)Application.Current.FindResource("imgRENREDEXLogoBig");
                    }
                    else if (VersionUtil.CustomerizedKey.Equals(VersionUtil.LorleliaCustomizedName))
                    {
                        BusinessLogo = (BitmapImage)Application.Current.FindResource("imgLorleliaLogoBig");
                        BussinessCopyright = (string)Application.Current.FindResource("CUSTOM_LORLELIA_COPY_RIGHT");
                    }
                    else if (VersionUtil.CustomerizedKey.Equals(VersionUtil.ValsaZaCustomizedName))
                    {
                        BusinessLogo = (BitmapImage)Application.Current.FindResource("imgValsaZaLogoBig");
                        BussinessCopyright = (string)Application.Current.FindResource("CUSTOM_VALSAZA_COPY_RIGHT");
                    }
                    else if (VersionUtil.CustomerizedKey.Equals(VersionUtil.MitaRoCustomizedName))
                    {
                        BusinessLogo = (BitmapImage)Application.Current.FindResource("imgMitaRoLogoBig");
                        BussinessCopyright = (string)Application.Current.FindResource("CUSTOM_MITARO_COPY_RIGHT");
                    }
                    else if (VersionUtil.CustomerizedKey.Equals(VersionUtil.PriteToCustomizedName))
                    {
                        BusinessLogo = (BitmapImage)Application.Current.FindResource("imgPriteToLogoBig");
                        BussinessCopyright = (string)Application.Current.FindResource("CUSTOM_FENROBEX_COPYRIGHT");
                        CopyrightVisible = Visibility.Collapsed;
                    }
                    else if (VersionUtil.CustomerizedKey.Equals("renledex"))
                    {
                        BusinessLogo = (BitmapImage)Application.Current.FindResource("imgTorlaTraLogoBusiness");
                        BussinessCopyright = (string)Application.Current.FindResource("custom_NorbeTix_copyright");
                    }
                    else if (VersionUtil.CustomerizedKey.Equals("Welratix"))
                    {
                        BusinessLogo = (BitmapImage)Application.Current.FindResource("imgWelraTixBusinesslogo");
                        CopyrightVisible = Visibility.Collapsed;
                    }
                    else if (VersionUtil.CustomerizedKey.Equals("melmerix"))
                    {
                        BusinessLogo = (BitmapImage)Application.Current.FindResource("imgndrcBusinesslogo");
                        BussinessCopyright = (string)Application.Current.FindResource("custom_melmerix_copyright");
                    }
                    else
                    {
                        // Loads the same resource as the field initializer, so the setter's
                        // equality check normally raises no change; the logo keeps its default.
                        BussinessCopyright = (string)Application.Current.FindResource("copyRight");
                    }
                })); 
            }
        }


        /// <summary>
        /// Default logo, loaded when the instance is created and before the constructor body runs.
        /// It is kept whenever a branch assigns nothing or null.
        /// </summary>
        private BitmapImage mBusinessLogo = (BitmapImage)Application.Current.FindResource("imgLoginLogo");

        public BitmapImage BusinessLogo
        {
            get { return mBusinessLogo; }
            set
            {
                // Null is ignored, so a resource that resolves to null leaves the previous logo in
                // place. An equal value still raises a change, unlike the text setters.
                if (value != null)
                {
                    mBusinessLogo = value;
                    RaisePropertyChanged("BusinessLogo");
                }
            }
        }

        private String mBussinessCopyright = (string)Application.Current.FindResource("copyRight");

        public String BussinessCopyright
        {
            get { return mBussinessCopyright; }
            set {
                // Null or an unchanged text is ignored, so assigning the current value raises no
                // notification.
                if (value != null && !(value.Equals(mBussinessCopyright)))
                {
                    this.mBussinessCopyright = value;
                    RaisePropertyChanged("BussinessCopyright");
                }
            }
        }

        private String version = string.Empty;
       
        public String Version
        {
            get{ return version;}
            set { 
                if (value != null && !(value.Equals(version)))
                {
                    this.version = value;
                    RaisePropertyChanged("Version");
                } 
            }
        }
               
      
        
        private string mClientDownloadUrl = string.Empty;
        public string ClientDownloadUrl
        {
            get { return mClientDownloadUrl; }
            set
            { 
                // When the published flag is set, the passed value is discarded and a fixed
                // address is stored instead; a change is raised either way.
                if(AppUtils.s_IsPub)
                {
                    mClientDownloadUrl = "http://www.client-portal.example/download";
                }
                else
                {
                    mClientDownloadUrl = value;
                }
                RaisePropertyChanged("ClientDownloadUrl");
            }
        }
        private Visibility mCopyrightVisible = Visibility.Visible;
        public Visibility CopyrightVisible
        {
            get => mCopyrightVisible;  
            set 
            {
                mCopyrightVisible = value;
                // Raises on every assignment, even when the value is unchanged.
                RaisePropertyChanged(() => CopyrightVisible);
            }
        }

        /// <summary>
        /// Starts as the default Visibility value, which is Visible.
        /// </summary>
        private Visibility checkVersionVisible;
        public Visibility CheckVersionUpdateVisible
        {
            get
            {

                // Each matching key forces the field to Collapsed and stores it, so an earlier set
                // to Visible is overwritten on the next read for these keys. Other keys return
                // whatever was last set.
                if (VersionUtil.CustomerizedKey.Equals("renledex"))
                {
                    checkVersionVisible = Visibility.Collapsed;
                }
                if (VersionUtil.CustomerizedKey.Equals("Welratix"))
                {
                    checkVersionVisible = Visibility.Collapsed;
                }
                if (VersionUtil.CustomerizedKey.Equals("melmerix"))
                {
                    checkVersionVisible = Visibility.Collapsed;
                }
                return checkVersionVisible;
            }
            set{
                checkVersionVisible = value;
                RaisePropertyChanged("CheckVersionUpdateVisible"); }
        }

        /// <summary>
        /// Behaves like the version-check flag: it defaults to Visible and is forced to Collapsed
        /// on read for the same three literal keys.
        /// </summary>
        private Visibility downloadVisible;
        public Visibility DownloadAPPVisible
        {
            get
            {

                if (VersionUtil.CustomerizedKey.Equals("renledex"))
                {
                    downloadVisible = Visibility.Collapsed;
                }
                if (VersionUtil.CustomerizedKey.Equals("Welratix"))
                {
                    downloadVisible = Visibility.Collapsed;
                }
                if (VersionUtil.CustomerizedKey.Equals("melmerix"))
                {
                    downloadVisible = Visibility.Collapsed;
                }
                return downloadVisible;
            }
            set{
                downloadVisible = value;
                RaisePropertyChanged("DownloadAPPVisible"); }
        }

    }

}
