/*
 * Design-time source for DialingItemListViewModel. Instance returns a new object on each read and
 * adds nothing beyond what the base constructor sets.
 */
namespace bramerio
{
    public class DialingItemListDesignModel : DialingItemListViewModel
    {
        /// <summary>
        /// 用于WPF界面数据绑定设计时提供数据
        /// </summary>
        public static DialingItemListDesignModel Instance
        {
            get
            {
                DialingItemListDesignModel localInstance = new DialingItemListDesignModel();
                return localInstance;
            }
        }
    }
}
