/*
 * Design-time subclass of the phone registration view model that sets fixed Username,
 * VerificationCode and Password values; Instance returns a new object on each read.
 */
using CommonServiceLocator;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;
using GalaSoft.MvvmLight.Messaging;

namespace bramerio
{
    public class PhoneRegisterDesignModel : PhoneRegisterViewModel
    {
        public static PhoneRegisterDesignModel Instance
        {
            get
            {
                return new PhoneRegisterDesignModel();
            }
        }

        public PhoneRegisterDesignModel()
        {
            Username = "usernamedesign";
            VerificationCode = "12345678";
            Password = "12345678";
        }
    }
}
