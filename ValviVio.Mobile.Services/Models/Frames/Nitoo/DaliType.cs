/*
 * DALI command kinds with implicit values 0 to 19 in declaration order, so inserting a member
 * shifts the value of every member after it.
 */
namespace ValviVio.Mobile.Services.Models.Frames.Nitoo
{
    public enum DaliType
    {
        SetAsMaster,
        QueryGroup,
        ViewGroupMaster,
        ResetGroup,
        ResetAllGroups,
        CreateSensorGroup,
        QueryDeviceAddress,
        SetDeviceGroupNumber,
        SetAsSlave,
        DeleteAllGear,
        DeleteAllMaster,
        CreateGearGroup,
        QueryNextControl,
        QueryPreviousControl,
        QueryNBOfGear,
        IncludeGear,
        ExcludeGear,
        RequestUnitDescription,
        GroupIdentify,
        CancelLearning
    }
}
