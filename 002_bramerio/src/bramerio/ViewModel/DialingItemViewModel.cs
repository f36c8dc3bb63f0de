/*
 * Holds a country's Chinese name, abbreviation and dialing code as bindable properties. Each
 * setter goes through the MvvmLight Set helper, which raises PropertyChanged only when the value
 * actually differs.
 */
using GalaSoft.MvvmLight;

namespace bramerio
{
    public class DialingItemViewModel : ViewModelBase
    {
        string _CountryChineseName;
        public string CountryChineseName
        {
            get { return _CountryChineseName; }
            set { Set(() => CountryChineseName, ref _CountryChineseName, value); }
        }
        string _Abbreviation;
        public string Abbreviation
        {
            get { return _Abbreviation; }
            set { Set(() => Abbreviation, ref _Abbreviation, value); }
        }
        string _DialingCode;
        public string DialingCode
        {
            get { return _DialingCode; }
            set { Set(() => DialingCode, ref _DialingCode, value); }
        }
    }
}
