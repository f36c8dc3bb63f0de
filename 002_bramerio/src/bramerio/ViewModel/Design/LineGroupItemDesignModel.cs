/*
 * Supplies a line-group view model prefilled with a country name, a group name, a description and
 * seven sample line items that mix signal, load and line-type values, so a designer surface can
 * render the group without live data.
 */
using System.ComponentModel;
using System.Collections.ObjectModel;

namespace bramerio
{
    public class LineGroupItemDesignModel : LineGroupItemViewModel
    {
        /// <summary>
        /// Each read builds a fresh instance, so bindings that reference Instance never share or
        /// change one common object.
        /// </summary>
        public static LineGroupItemDesignModel Instance
        {
            get
            {
                return new LineGroupItemDesignModel();
            }
        }

        public LineGroupItemDesignModel()
        {
            CountryChineseName = "中国香港";
            Name = "五星美国";
            Description = "欢迎使用极光项目Pro华丽，高端的界面设计";

            // Replaces Items with a new collection. The samples cover Good, Normal and Bad signal
            // and both Hight and Low load, so each of these visual states appears in the preview.
            Items = new ObservableCollection<LineItemViewModel>()
                {
                    new LineItemViewModel(){SignalStatus = SignalStatus.Good, ServerLoadStatus = ServerLoadStatus.Hight, LineType= LineType.MovieAuto,Name = "迅雷极速"},
                    new LineItemViewModel(){SignalStatus = SignalStatus.Good, ServerLoadStatus = ServerLoadStatus.Low, LineType = LineType.Free,Name = "免费极速"},
                    new LineItemViewModel(){SignalStatus = SignalStatus.Normal, ServerLoadStatus = ServerLoadStatus.Low, LineType=LineType.Vip,Name = "超极速0.1线"},
                    new LineItemViewModel(){SignalStatus = SignalStatus.Good, ServerLoadStatus = ServerLoadStatus.Low, LineType=LineType.Vip,Name = "超极速0.2线"},
                    new LineItemViewModel(){SignalStatus = SignalStatus.Good, ServerLoadStatus = ServerLoadStatus.Low, LineType=LineType.Vip,Name = "超极速0.3线"},
                    new LineItemViewModel(){SignalStatus = SignalStatus.Bad, ServerLoadStatus = ServerLoadStatus.Low, LineType=LineType.Vip,Name = "超级0.4线"},
                    new LineItemViewModel(){SignalStatus = SignalStatus.Normal, ServerLoadStatus = ServerLoadStatus.Low, LineType=LineType.Vip,Name = "超极速0.5线"}
                };
        }
    }
}
