// Stand-in for the Android permissions plug-in (AndroidPermissions): answers as a device where notifications need no
// runtime prompt (declared in the manifest, granted at install): notificationsGranted is true.
public static class AndroidPermissions
{
    public static bool notificationsGranted
    {
        get { return true; }
    }
}
