// Stand-in for the BIOS firmware wrapper (a device): every call reads or changes
// a device state kept in a JSON file (ABSCS_STATE, else abscs-state.json beside this assembly).
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace abscs
{
    public class ABSCSWrapper
    {
        private const int Ok = 0, StateUnreadable = 1, NotInitialized = 2, WrongPassword = 3,
            PasswordExists = 4, NoPassword = 5, EmptyPassword = 6, SignatureNeeded = 7,
            NotEnrolled = 8, BadSignature = 9, FileNotFound = 10, InvalidKey = 11,
            InvalidSettings = 12, NoSettings = 13, WriteFailed = 14;
        private const int EnrollMode = 3, NormalMode = 0;
        private const string SignedPrefix = "{\"signature\":\"", PasswordPrefix = "{\"password\":\"", ConfigSeparator = "\",\"config\":";

        private static readonly Dictionary<int, string> _errors = new Dictionary<int, string>
        {
            { Ok, "Success" },
            { StateUnreadable, "State file missing or unreadable" },
            { NotInitialized, "Wrapper not initialized" },
            { WrongPassword, "Wrong password" },
            { PasswordExists, "An admin password is already set" },
            { NoPassword, "No admin password is set" },
            { EmptyPassword, "New password is empty" },
            { SignatureNeeded, "Device is enrolled: a signed request is needed" },
            { NotEnrolled, "Device is not enrolled" },
            { BadSignature, "Signature does not verify" },
            { FileNotFound, "File not found" },
            { InvalidKey, "Invalid key file" },
            { InvalidSettings, "Invalid settings file" },
            { NoSettings, "No settings in the state" },
            { WriteFailed, "File could not be written" },
        };

        private readonly List<string> _changes = new List<string>();
        private JObject _state;
        private string _statePath;
        private bool _initialized;

        public ABSCSWrapper() { }

        /// <summary>Loads the state file and starts a session.</summary>
        public int AbsInitialize()
        {
            _initialized = false;
            _changes.Clear();
            string env = Environment.GetEnvironmentVariable("ABSCS_STATE");
            _statePath = !string.IsNullOrEmpty(env) ? env
                : Path.Combine(Path.GetDirectoryName(typeof(ABSCSWrapper).Assembly.Location) ?? ".", "abscs-state.json");
            try
            {
                _state = JObject.Parse(File.ReadAllText(_statePath));
                // Touch every scalar once so a malformed state fails here, not later.
                _ = Mode; _ = AdminPassword; _ = PublicKey; _ = Flag("migrationNeeded"); _ = Flag("passwordStrengthEnabled");
                _ = (string)_state["interfaceVersion"];
            }
            catch (Exception e) when (e is IOException || e is UnauthorizedAccessException || e is JsonException
                || e is ArgumentException || e is InvalidCastException || e is FormatException)
            {
                _state = null;
                return StateUnreadable;
            }
            _initialized = true;
            return Ok;
        }

        /// <summary>Saves the state back to the file it was read from and ends the session.</summary>
        public int AbsFinalize()
        {
            if (!_initialized) return NotInitialized;
            int rc = Write(_statePath, _state.ToString(Formatting.Indented));
            if (rc == Ok) _initialized = false;
            return rc;
        }

        public int GetActMode(ref int mode)
        {
            if (!_initialized) return NotInitialized;
            mode = Mode;
            return Ok;
        }

        public int GetPlatformCapability(ref uint interfaceVersion, ref uint platformCapability)
        {
            if (!_initialized) return NotInitialized;
            string[] parts = ((string)_state["interfaceVersion"] ?? "").Split('.');
            uint minor = 0;
            if (parts.Length > 2 || !uint.TryParse(parts[0], out uint major) || major > 0xFFFF
                || (parts.Length == 2 && (!uint.TryParse(parts[1], out minor) || minor > 0xFFFF)))
                return StateUnreadable;
            interfaceVersion = (major << 16) | minor;
            platformCapability = 0;
            return Ok;
        }

        public int GetBiosAdminPasswordStatus(ref int status)
        {
            if (!_initialized) return NotInitialized;
            status = AdminPassword.Length > 0 ? 1 : 0;
            return Ok;
        }

        public bool CheckMigrationActBiosInterface() => _initialized && Flag("migrationNeeded");

        public int MdmGetBiosSettingBufferedString(int attributes, string pattern, ref string settingJson)
        {
            if (!_initialized) return NotInitialized;
            if (!(_state["settings"] is JObject settings)) return NoSettings;
            settingJson = settings.ToString(Formatting.None);
            return Ok;
        }

        public int CreateAdminPasswordFile(string fileName, string newPassword)
        {
            if (!_initialized) return NotInitialized;
            if (AdminPassword.Length > 0) return PasswordExists;
            if (string.IsNullOrEmpty(newPassword)) return EmptyPassword;
            AdminPassword = newPassword;
            _changes.Add("BIOS Admin Password: set");
            return Ok;
        }

        public int RenewAdminPassword(string oldPassword, string newPassword) => Renew(oldPassword, newPassword, null, false);

        public int RenewAdminPassword(string oldPassword, string newPassword, string signature)
            => Renew(oldPassword, newPassword, signature, true);

        public int ClearAdminPassword(string password)
        {
            if (!_initialized) return NotInitialized;
            if (AdminPassword.Length == 0) return NoPassword;
            if (Mode == EnrollMode) return SignatureNeeded;
            if (!Same(password, AdminPassword)) return WrongPassword;
            AdminPassword = "";
            _changes.Add("BIOS Admin Password: cleared");
            return Ok;
        }

        public int EnrollDevice(string password, string publicKeyFile)
        {
            if (!_initialized) return NotInitialized;
            if (AdminPassword.Length == 0) return NoPassword;
            if (!Same(password, AdminPassword)) return WrongPassword;
            if (Mode == EnrollMode) return SignatureNeeded;
            if (string.IsNullOrEmpty(publicKeyFile) || !File.Exists(publicKeyFile)) return FileNotFound;
            string pem = File.ReadAllText(publicKeyFile);
            if (!PemEncoding.TryFind(pem, out PemFields fields)
                || !pem[fields.Label].EndsWith("PUBLIC KEY", StringComparison.Ordinal))
                return InvalidKey;
            try
            {
                using (RSA rsa = RSA.Create()) rsa.ImportFromPem(pem);
            }
            catch (Exception e) when (e is ArgumentException || e is CryptographicException)
            {
                return InvalidKey;
            }
            PublicKey = pem;
            Mode = EnrollMode;
            _changes.Add("Signing key: enrolled");
            return Ok;
        }

        public int RevokeEnrollment(string password)
        {
            if (!_initialized) return NotInitialized;
            if (Mode != EnrollMode) return NotEnrolled;
            if (!Same(password, AdminPassword)) return WrongPassword;
            PublicKey = "";
            Mode = NormalMode;
            _changes.Add("Signing key: revoked");
            return Ok;
        }

        /// <summary>Writes {"signature":"...","config":...} signing the config file's exact bytes.</summary>
        public int SignConfigFile(string configFile, string privateKeyFile, string privateKeyPassword, string signedFile)
        {
            if (!_initialized) return NotInitialized;
            if (!File.Exists(configFile ?? "") || !File.Exists(privateKeyFile ?? "")) return FileNotFound;
            byte[] config = File.ReadAllBytes(configFile);
            string pem = File.ReadAllText(privateKeyFile);
            byte[] signature;
            try
            {
                using (RSA rsa = RSA.Create())
                {
                    if (pem.Contains("ENCRYPTED PRIVATE KEY")) rsa.ImportFromEncryptedPem(pem, privateKeyPassword ?? "");
                    else rsa.ImportFromPem(pem);
                    signature = rsa.SignData(config, HashAlgorithmName.SHA256, RSASignaturePadding.Pkcs1);
                }
            }
            catch (Exception e) when (e is ArgumentException || e is CryptographicException)
            {
                return InvalidKey;
            }
            return Write(signedFile, SignedPrefix + Convert.ToBase64String(signature) + ConfigSeparator
                + Encoding.UTF8.GetString(config) + "}");
        }

        public int SetBiosSetting(int attributes, string pattern, string password, string configFile)
        {
            if (!_initialized) return NotInitialized;
            if (!File.Exists(configFile ?? "")) return FileNotFound;
            string text = File.ReadAllText(configFile), passwordDigest = null;
            // act.exe --encrypt_password wraps the file: its password digest stands for the password argument.
            if (text.StartsWith(PasswordPrefix, StringComparison.Ordinal))
            {
                if (!Unwrap(ref text, PasswordPrefix, out string passwords)) return InvalidSettings;
                passwordDigest = passwords.Split('"')[0];
            }
            if (text.StartsWith(SignedPrefix, StringComparison.Ordinal))
            {
                if (!Unwrap(ref text, SignedPrefix, out string signature)) return InvalidSettings;
                if (Mode != EnrollMode) return NotEnrolled;
                if (!Verify(Encoding.UTF8.GetBytes(text), signature)) return BadSignature;
            }
            else
            {
                if (Mode == EnrollMode) return SignatureNeeded;
                if (AdminPassword.Length > 0 && !(passwordDigest == null ? Same(password, AdminPassword)
                    : string.Equals(passwordDigest, Convert.ToHexString(SHA256.HashData(Encoding.UTF8.GetBytes(AdminPassword))), StringComparison.OrdinalIgnoreCase)))
                    return WrongPassword;
            }

            JObject config;
            try
            {
                config = JObject.Parse(text.TrimStart('\uFEFF'));
            }
            catch (JsonException)
            {
                return InvalidSettings;
            }
            if (!(config["root"] is JObject root)) return InvalidSettings;
            if (!(_state["settings"] is JObject settings)) return NoSettings;
            List<JObject> current = Questions(settings["root"]).ToList();
            foreach (JObject asked in Questions(root))
            {
                if (!IsTrue(asked["@selected"]) || asked["@current"] == null) continue;
                string prompt = (string)asked["@prompt"];
                JObject target = current.FirstOrDefault(q => string.Equals((string)q["@prompt"], prompt, StringComparison.Ordinal));
                if (target == null) continue;
                string oldValue = target["@current"]?.ToString() ?? "", newValue = asked["@current"].ToString();
                if (string.Equals(oldValue, newValue, StringComparison.Ordinal)) continue;
                target["@current"] = asked["@current"].DeepClone();
                _changes.Add(prompt + ": " + oldValue + " -> " + newValue);
            }
            return Ok;
        }

        /// <summary>Writes the changes noted in this session as a JSON array of strings.</summary>
        public int GenerateReportFile(string reportFile)
        {
            if (!_initialized) return NotInitialized;
            return Write(reportFile, new JArray(_changes.ToArray()).ToString(Formatting.Indented));
        }

        public string GetActErrorString(int code) => _errors.TryGetValue(code, out string text) ? text : "Unknown error code " + code;

        public int ResetBiosSettings(string password)
        {
            if (!_initialized) return NotInitialized;
            if (AdminPassword.Length > 0 && !Same(password, AdminPassword)) return WrongPassword;
            if (!(_state["defaults"] is JObject defaults)) return NoSettings;
            if (JToken.DeepEquals(_state["settings"], defaults)) return Ok;
            _state["settings"] = defaults.DeepClone();
            _changes.Add("All settings: restored to defaults");
            return Ok;
        }

        public int MigrationActBiosInterface(string password)
        {
            if (!_initialized) return NotInitialized;
            if (AdminPassword.Length > 0 && !Same(password, AdminPassword)) return WrongPassword;
            if (!Flag("migrationNeeded")) return Ok;
            _state["migrationNeeded"] = false;
            _changes.Add("BIOS interface: migrated");
            return Ok;
        }

        public bool IsBiosPasswordStrengthEnabled() => _initialized && Flag("passwordStrengthEnabled");

        private int Mode { get => (int?)_state["mode"] ?? NormalMode; set => _state["mode"] = value; }

        private string AdminPassword { get => (string)_state["adminPassword"] ?? ""; set => _state["adminPassword"] = value; }

        private string PublicKey { get => (string)_state["publicKey"] ?? ""; set => _state["publicKey"] = value; }

        private bool Flag(string name) => (bool?)_state[name] ?? false;

        private int Renew(string oldPassword, string newPassword, string signature, bool signed)
        {
            if (!_initialized) return NotInitialized;
            if (AdminPassword.Length == 0) return NoPassword;
            if (!Same(oldPassword, AdminPassword)) return WrongPassword;
            if (string.IsNullOrEmpty(newPassword)) return EmptyPassword;
            if (Mode == EnrollMode)
            {
                if (!signed) return SignatureNeeded;
                if (!Verify(Encoding.UTF8.GetBytes(PasswordDigest(newPassword)), signature)) return BadSignature;
            }
            AdminPassword = newPassword;
            _changes.Add("BIOS Admin Password: changed");
            return Ok;
        }

        /// <summary>Upper-case hex SHA-256 of the new password as a UTF-16 char[64] buffer.</summary>
        private static string PasswordDigest(string password)
        {
            char[] buffer = new char[64];
            password.CopyTo(0, buffer, 0, Math.Min(password.Length, buffer.Length));
            byte[] hash = SHA256.HashData(Encoding.Unicode.GetBytes(buffer));
            return BitConverter.ToString(hash).Replace("-", "");
        }

        /// <summary>Splits {"<prefix>...","config":<text>} into the part before the config and the config's exact text.</summary>
        private static bool Unwrap(ref string text, string prefix, out string head)
        {
            int sep = text.IndexOf(ConfigSeparator, prefix.Length, StringComparison.Ordinal);
            int end = text.LastIndexOf('}');
            head = null;
            if (sep < 0 || end < sep + ConfigSeparator.Length) return false;
            head = text.Substring(prefix.Length, sep - prefix.Length);
            text = text.Substring(sep + ConfigSeparator.Length, end - sep - ConfigSeparator.Length);
            return true;
        }

        private bool Verify(byte[] data, string signature)
        {
            try
            {
                using (RSA rsa = RSA.Create())
                {
                    rsa.ImportFromPem(PublicKey);
                    return rsa.VerifyData(data, Convert.FromBase64String(signature ?? ""),
                        HashAlgorithmName.SHA256, RSASignaturePadding.Pkcs1);
                }
            }
            catch (Exception e) when (e is FormatException || e is ArgumentException || e is CryptographicException)
            {
                return false;
            }
        }

        /// <summary>All question objects under root.page[*].question[*]; a lone object counts as a one-item list.</summary>
        private static IEnumerable<JObject> Questions(JToken root) => Items(root?["page"]).SelectMany(page => Items(page["question"]));

        private static IEnumerable<JObject> Items(JToken token)
        {
            if (token is JObject single) return new[] { single };
            return token is JArray array ? array.OfType<JObject>() : Enumerable.Empty<JObject>();
        }

        private static bool IsTrue(JToken token) => token != null && (token.Type == JTokenType.Boolean ? (bool)token
            : string.Equals(token.ToString(), "true", StringComparison.OrdinalIgnoreCase));

        private static bool Same(string given, string expected) => string.Equals(given ?? "", expected ?? "", StringComparison.Ordinal);

        private static int Write(string path, string text)
        {
            try
            {
                File.WriteAllText(path, text);
                return Ok;
            }
            catch (Exception e) when (e is IOException || e is UnauthorizedAccessException || e is ArgumentException)
            {
                return WriteFailed;
            }
        }
    }
}
