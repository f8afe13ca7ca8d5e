// Stand-in for the licence server that activates and confirms licences. The real server cannot
// be reached from here, so this one refuses every activation and confirms no licence.
using System.Threading.Tasks;

namespace LicenseServer
{
    public static class LicenseServerClient
    {
        public static Task<bool> activateAsync(string email, string key, string systemInfo)
        {
            return Task.FromResult(false);
        }

        public static Task<bool> confirmAsync(string email, string key, string systemInfo)
        {
            return Task.FromResult(false);
        }
    }
}
