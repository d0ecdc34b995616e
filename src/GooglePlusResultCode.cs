/// <summary>
/// Result codes numbered implicitly from SUCCESS at 0 to DRIVE_EXTERNAL_STORAGE_REQUIRED at 17, so
/// reordering or inserting members changes every later number.
/// </summary>
public enum GooglePlusResultCode
{
    SUCCESS,
    SERVICE_MISSING,
    SERVICE_VERSION_UPDATE_REQUIRED,
    SERVICE_DISABLED,
    SIGN_IN_REQUIRED,
    INVALID_ACCOUNT,
    RESOLUTION_REQUIRED,
    NETWORK_ERROR,
    INTERNAL_ERROR,
    SERVICE_INVALID,
    DEVELOPER_ERROR,
    LICENSE_CHECK_FAILED,
    DATE_INVALID,
    CANCELED,
    TIMEOUT,
    INTERRUPTED,
    API_UNAVAILABLE,
    DRIVE_EXTERNAL_STORAGE_REQUIRED
}
