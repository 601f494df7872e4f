/// <summary>
/// How loading the save file from the cloud ended.
/// </summary>
public enum LoadErrorType
{
    NONE = 0,
    FILE_NOT_FOUND = 1,
    WRONG_FORMAT = 2,
    SERVICE_NOT_AVALIABLE = 3,
}
