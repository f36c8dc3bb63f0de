/*
 * Supplies a design-time import-list item view model with fixed sample values, so a designer can
 * render one checked, normal-type entry without live data; Instance builds a new object on every
 * read.
 */
using GalaSoft.MvvmLight;

namespace bramerio
{
    /// <summary>
    /// 设计器模型：导入导游戏详情
    /// </summary>
    public class ImportApplicationsItemDesignModel : ImportApplicationsItemViewModel
    {
        public static ImportApplicationsItemDesignModel Instance
        {
            get
            {
                return new ImportApplicationsItemDesignModel();
            }
        }

        public ImportApplicationsItemDesignModel()
            : base()
        {
            Name = "Test";
            Icon = "";
            IsChecked = true;
            Type = AppItemType.Normal;
        }
    }
}
