/*
 * Phone registration: passes RegisterType.Phone to the RegisterViewModel base constructor.
 */
namespace bramerio
{
    public class PhoneRegisterViewModel : RegisterViewModel
    {
        public PhoneRegisterViewModel()
            : base(RegisterType.Phone)
        {
        }
    }
}
