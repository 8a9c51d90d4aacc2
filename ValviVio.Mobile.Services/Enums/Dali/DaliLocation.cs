/*
 * Byte location codes; 3, 5, 6 and 7 are bitwise unions of 1, 2 and 4.
 */
namespace ValviVio.Mobile.Services.Enums.Dali
{
    public enum DaliLocation : byte
    {
        Blackboard = 4,
        Corridor = 2,
        Windows = 1,
        Exclude = 0,
        WC = 3,
        WB = 5,
        CB = 6,
        WCB = 7
    }
}
