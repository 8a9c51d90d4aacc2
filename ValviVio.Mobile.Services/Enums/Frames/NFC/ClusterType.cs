/*
 * NFC cluster codes run 0 to 10 in a row; Unknown is 255, the top byte value.
 */
namespace ValviVio.Mobile.Services.Enums.Frames.NFC
{
    public enum ClusterType : byte
    {
        Allocation = 0,
        Identification = 1,
        Diagnostic = 2,
        Configuration = 3,
        Request = 4,
        Commissionning = 5,
        Manufacturing = 6,
        Log = 7,
        PrivateSpace = 8,
        ConnectedObject = 9,
        ZigBeeMsp = 10,
        Unknown = 255
    }
}
