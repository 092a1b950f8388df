/*
 * Holds per-user settings that can be read and written: credentials, the last quota as an unsigned
 * 64-bit value, and a hashed account id.
 */
namespace SharedCode.Interfaces
{
    public interface IUserConfiguration
    {
        string UserName { get; set; }
        string Password { get; set; }
        ulong LastQuota { get; set; }
        string HashedUasAccountId { get; set; }
    }
}
