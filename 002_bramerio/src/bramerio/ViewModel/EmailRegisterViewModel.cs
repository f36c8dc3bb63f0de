/*
 * Email registration adds nothing of its own; it only passes RegisterType.Email to the base
 * constructor.
 */
using CommonServiceLocator;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;
using GalaSoft.MvvmLight.Messaging;

namespace bramerio
{
    public class EmailRegisterViewModel : RegisterViewModel
    {

        public EmailRegisterViewModel() : base(RegisterType.Email)
        {

        }
    }
}
