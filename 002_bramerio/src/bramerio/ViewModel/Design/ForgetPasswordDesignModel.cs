/*
 * Design-time subclass of the forgot-password view model that sets fixed Username,
 * VerificationCode and Password values; Instance builds a new object on every read instead of
 * sharing one.
 */
using CommonServiceLocator;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;
using GalaSoft.MvvmLight.Messaging;

namespace bramerio
{
    public class ForgetPasswordDesignModel : ForgetPasswordViewModel
    {

        public static ForgetPasswordDesignModel Instance
        {
            get
            {
                return new ForgetPasswordDesignModel();
            }
        }

        public ForgetPasswordDesignModel()
        {
            Username = "usernamedesign";
            VerificationCode = "12345678";
            Password = "12345678";
        }
    }
}
