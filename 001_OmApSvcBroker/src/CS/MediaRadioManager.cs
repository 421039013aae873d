using System.Runtime.InteropServices;

namespace OmApSvcBroker.CS
{
    /// <summary>
    /// The Windows media radio managers; MainWindow casts them to API_Dynamic.IMediaRadioManager.
    /// </summary>
    [ComImport, Guid("afd198ac-5f30-4e89-a789-5ddf60a69366")]
    public class BluetoothMediaRadioManager
    {
    }

    [ComImport, Guid("833A69FB-5E17-4893-85A5-1EF469217372")]
    public class WLanMediaRadioManager
    {
    }
}
