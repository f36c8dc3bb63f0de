/*
 * Gives DialingItemViewModel a sample country name, abbreviation and dialing code for the WPF
 * designer. Each read of Instance builds a new object.
 */
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;


namespace bramerio
{
    public class DialingItemDesignModel : DialingItemViewModel
    {
        /// <summary>
        /// 用于WPF界面数据绑定设计时提供数据
        /// </summary>
        public static DialingItemDesignModel Instance
        {
            get
            {
                DialingItemDesignModel localInstance = new DialingItemDesignModel();
                return localInstance;
            }
        }

        public DialingItemDesignModel()
        {
            this.CountryChineseName = "加拿大";

            this.Abbreviation = "CA";
            this.DialingCode = "+16";
        }

    }
}
