/// <summary>
/// URL schemes that PathUtils.AddProtocolPrefix can put in front of a path; NONE adds nothing.
/// </summary>
public enum ProtocolType
{
    NONE = 0,
    FILE = 1,
    FTP = 2,
    HTTP = 3,
    HTTPS = 4,
}
