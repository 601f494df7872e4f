/// <summary>
/// How InternetChecker tests the connection: pinging ipAddress or requesting urlAddress.
/// </summary>
public enum AddressCheckMode
{
    USING_IP = 0,
    USING_URL = 1,
}
