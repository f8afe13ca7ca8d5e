using LicenseServer;
using Newtonsoft.Json;
using PasswordManager.Data;
using System;
using System.IO;
using System.Threading.Tasks;

namespace PasswordManager.Services
{
    /// <summary>
    /// The licence is a file at PathMap.dataLicensePath holding the name and key that the licence
    /// server granted. It counts only while the server still confirms it for this machine.
    /// </summary>
    public static class LicenseHelper
    {
        class LicenseFile
        {
            [JsonProperty(PropertyName = "name")]
            public string name { get; set; } = "";

            [JsonProperty(PropertyName = "key")]
            public string key { get; set; } = "";
        }

        public static async Task<bool> checkLicenseAsync()
        {
            LicenseFile? license = readLicense();
            if (license == null) return false;
            return await LicenseServerClient.confirmAsync(license.name, license.key, DataCenter.dataCenter.systemInfo());
        }

        public static Task<string> getLicensedToName()
        {
            return Task.FromResult(readLicense()?.name ?? "");
        }

        /// <summary>
        /// Writes the licence file only when the server grants the key.
        /// </summary>
        public static async Task<bool> activateLicense(string email, string key)
        {
            if (!await LicenseServerClient.activateAsync(email, key, DataCenter.dataCenter.systemInfo())) return false;
            FileManager.directoryCreateAtPath(PathMap.dataPath);
            File.WriteAllText(PathMap.dataLicensePath, JsonConvert.SerializeObject(new LicenseFile { name = email, key = key }));
            return true;
        }

        static LicenseFile? readLicense()
        {
            try
            {
                if (!File.Exists(PathMap.dataLicensePath)) return null;
                return JsonConvert.DeserializeObject<LicenseFile>(File.ReadAllText(PathMap.dataLicensePath));
            }
            catch (Exception)
            {
                return null;
            }
        }
    }
}
