/*
 * Two static string helpers. The first returns the MD5 digest of UTF-8 text as lowercase hex and
 * logs it together with its input. The second turns dash-separated names into camel case, leaving
 * the values after each colon lowercased but otherwise intact.
 */
using System.Text;
using System.Security.Cryptography;

namespace Quarafen.Internal {
    public static class QuarafenUtils {
        public static string GetMd5Hash(string input) {
            using (MD5 md5 = MD5.Create()) {
                byte[] hashBytes = md5.ComputeHash(Encoding.UTF8.GetBytes(input));
                StringBuilder stringBuilder = new StringBuilder();
                for (int i = 0; i < hashBytes.Length; i++) {
                    // "x2" writes each byte as two lowercase hex digits, so byte 10 becomes "0a"
                    // and the 16-byte digest always gives 32 characters.
                    stringBuilder.Append(hashBytes[i].ToString("x2"));
                }
                var output = stringBuilder.ToString();
                QuarafenLogger.LogDeveloper(string.Format("Generated Md5[{0}] from input [{1}]", output, input));
                return output;
            }
        }



        public static string ConvertDashToCamelCase(string input){
            var output = new StringBuilder();
            var convertNextToUpper = false;
            var inJson = false;
            var inString = false;
            for (var i = 0; i < input.Length; ++i) {
                var c = input[i];
                // A colon starts a value and an unquoted comma ends it; inside a value dashes are
                // kept, so {"ad-type":"Video-Ad"} becomes {"adType":"video-ad"}.
                if (c == ':') {
                    inJson = true;
                }
                else if (inJson && c == '"') {
                    inString = !inString;
                }
                if (inJson && !inString && c == ',') {
                    inJson = false;
                }
                if (!inJson && c == '-') {
                    convertNextToUpper = true;
                }
                else if (!inJson && convertNextToUpper) {
                    output.Append(char.ToUpper(c));
                    convertNextToUpper = false;
                }
                else {
                    output.Append(char.ToLower(c));
                }
            }
            return output.ToString();
        }
    }
}
