/*
 * Supplies one line item prefilled with sample signal, full load, line type and name for designer
 * preview, and Instance returns a new object on every read.
 */
namespace bramerio
{
    public class LineItemDesignModel : LineItemViewModel
    {
        public static LineItemDesignModel Instance
        {
            get
            {
                return new LineItemDesignModel();
            }
        }

        public LineItemDesignModel()
        {
            SignalStatus = SignalStatus.Good;
            ServerLoadStatus = ServerLoadStatus.Full;
            LineType = LineType.MovieAuto;
            Name = "香港华丽超极速0.4线路";
        }
    }
}
