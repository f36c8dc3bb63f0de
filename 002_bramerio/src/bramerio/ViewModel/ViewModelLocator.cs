/*
  In App.xaml:
  <Application.Resources>
      <vm:ViewModelLocator xmlns:vm="clr-namespace:bramerio"
                           x:Key="Locator" />
  </Application.Resources>
  
  In the View:
  DataContext="{Binding Source={StaticResource Locator}, Path=ViewModelName}"

  You can also use Blend to do all this with the tool's support.
  See http://www.galasoft.ch/mvvm
*/

using CommonServiceLocator;
using GalaSoft.MvvmLight.Ioc;

namespace bramerio
{
    /// <summary>
    /// This class contains static references to all the view models in the
    /// application and provides an entry point for the bindings.
    /// </summary>

    public class ViewModelLocator
    {
        /// <summary>
        /// Initializes a new instance of the ViewModelLocator class.
        /// </summary>
        public ViewModelLocator()
        {
            // Points ServiceLocator.Current at SimpleIoc.Default; every property below resolves
            // through it, so this must run before any of them is read.
            ServiceLocator.SetLocatorProvider(() => SimpleIoc.Default);

            // Registering only records the type. SimpleIoc builds it on the first GetInstance and
            // hands back that same instance on later calls, so each property here yields one
            // shared object.
            SimpleIoc.Default.Register<AccelerationPatternViewModel>();

            SimpleIoc.Default.Register<ApplicationViewModel>();

            SimpleIoc.Default.Register<AccelerationViewModel>();

            SimpleIoc.Default.Register<AutoLoginViewModel>();

            SimpleIoc.Default.Register<AppViewModel>();
            // Not a view model, but registered and resolved the same way and exposed as Commander.
            SimpleIoc.Default.Register<CommandManager>();

            SimpleIoc.Default.Register<DialingItemListViewModel>();

            SimpleIoc.Default.Register<EmailRegisterViewModel>();

            SimpleIoc.Default.Register<LoginViewModel>();

            SimpleIoc.Default.Register<LineViewModel>();

            SimpleIoc.Default.Register<MainViewModel>();

            SimpleIoc.Default.Register<NoticeItemListViewModel>();

            SimpleIoc.Default.Register<PhoneRegisterViewModel>();

            SimpleIoc.Default.Register<QuestionNoticeListViewModel>();

            SimpleIoc.Default.Register<StartupViewModel>();

            // Its constructor subscribes to Messenger messages, and it is built only when first
            // resolved. UpdateUserinfo or LoginSuccessfully messages sent before the Userinfo
            // property is first read therefore never reach it.
            SimpleIoc.Default.Register<UserinfoViewModel>();

            //注册
            SimpleIoc.Default.Register<UpdateViewModel>();

            SimpleIoc.Default.Register<BindingPhoneViewModel>();
            //纯净模式
            SimpleIoc.Default.Register<PatternViewModel>();
            SimpleIoc.Default.Register<ForgetPasswordViewModel>();
            SimpleIoc.Default.Register<ImportApplicationsViewModel>();

            // Order among these registrations does not matter, because construction waits until
            // resolution. The one eager resolve comes after all of them, so any constructor
            // dependency it has is already registered.
            SimpleIoc.Default.Register<QRCodeLoginViewModel>();


            // Resolves LoginViewModel now, so its constructor runs while the locator is created,
            // before any view binds to Login, rather than lazily like the others.
            ServiceLocator.Current.GetInstance<LoginViewModel>();
        }


        /// <summary>
        /// Each getter asks the container on every read instead of caching; the container returns
        /// the shared instance, so repeated bindings see the same object.
        /// </summary>
        public AccelerationPatternViewModel AccelerationPattern
        {
            get
            {
                return ServiceLocator.Current.GetInstance<AccelerationPatternViewModel>();
            }
        }

        public ApplicationViewModel Application
        {
            get
            {
                return ServiceLocator.Current.GetInstance<ApplicationViewModel>();
            }
        }

        public AccelerationViewModel Acceleration
        {
            get
            {
                return ServiceLocator.Current.GetInstance<AccelerationViewModel>();
            }
        }

        public AutoLoginViewModel AutoLogin
        {
            get
            {
                return ServiceLocator.Current.GetInstance<AutoLoginViewModel>();
            }
        }
        /// <summary>
        /// Exposed as Apps rather than the type's name; views bind by this property name.
        /// </summary>
        public AppViewModel Apps
        {
            get
            {
                return ServiceLocator.Current.GetInstance<AppViewModel>();
            }
        }

        public CommandManager Commander
        {
            get
            {
                return ServiceLocator.Current.GetInstance<CommandManager>();
            }
        }

        public DialingItemListViewModel DialingItemList
        {
            get
            {
                return ServiceLocator.Current.GetInstance<DialingItemListViewModel>();
            }
        }

        public EmailRegisterViewModel EmailRegister
        {
            get
            {
                return ServiceLocator.Current.GetInstance<EmailRegisterViewModel>();
            }
        }

        /// <summary>
        /// Returns the instance already created in the constructor, so reading it never triggers
        /// construction.
        /// </summary>
        public LoginViewModel Login
        {
            get
            {
                return ServiceLocator.Current.GetInstance<LoginViewModel>();
            }
        }

        public LineViewModel Line
        {
            get
            {
                return ServiceLocator.Current.GetInstance<LineViewModel>();
            }
        }

        public MainViewModel Main
        {
            get
            {
                return ServiceLocator.Current.GetInstance<MainViewModel>();
            }
        }

        public NoticeItemListViewModel NoticeItemList
        {
            get
            {
                return ServiceLocator.Current.GetInstance<NoticeItemListViewModel>();
            }
        }

        public PhoneRegisterViewModel PhoneRegister
        {
            get
            {
                return ServiceLocator.Current.GetInstance<PhoneRegisterViewModel>();
            }
        }

        public QuestionNoticeListViewModel QuestionNoticeList
        {
            get
            {
                return ServiceLocator.Current.GetInstance<QuestionNoticeListViewModel>();
            }
        }

        public StartupViewModel Startup
        {
            get
            {
                return ServiceLocator.Current.GetInstance<StartupViewModel>();
            }
        }

        /// <summary>
        /// The first read of this property is what creates UserinfoViewModel and starts its message
        /// subscriptions.
        /// </summary>
        public UserinfoViewModel Userinfo
        {
            get
            {
                return ServiceLocator.Current.GetInstance<UserinfoViewModel>();
            }
        }
        public UpdateViewModel Update
        {
            get { 


                return ServiceLocator.Current.GetInstance<UpdateViewModel>();
            
            }
        }

        public BindingPhoneViewModel BindingPhone
        {
            get
            {
                return ServiceLocator.Current.GetInstance<BindingPhoneViewModel>();
            }
        }
        public PatternViewModel Pattern
        {
            get
            {
                return ServiceLocator.Current.GetInstance<PatternViewModel>();
            }
        }






        public ForgetPasswordViewModel ForgetPassword
        {
            get
            {
                return ServiceLocator.Current.GetInstance<ForgetPasswordViewModel>();
            }
        }
        public ImportApplicationsViewModel ImportApplications
        {
            get { return ServiceLocator.Current.GetInstance<ImportApplicationsViewModel>(); }
        }

        public QRCodeLoginViewModel QRCodeLogin
        {
            get { return ServiceLocator.Current.GetInstance<QRCodeLoginViewModel>(); }
        }

     

        /// <summary>
        /// The body is empty, so calling it disposes nothing; all registrations and instances
        /// remain in SimpleIoc.Default.
        /// </summary>
        public static void Cleanup()
        {
        }
    }
}
