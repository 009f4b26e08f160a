namespace Vellerel
{
    // The server answers errors with these numbers.
    public enum ErrorCode
    {
        NETWORK_PROBLEM = 0,
        UNAUTHORIZED = 1,
        USERNAME_REQUIRED = 2,
        USERNAME_TAKEN = 3,
        INCORRECT_LOGIN_CREDENTIALS = 4
    }
}
