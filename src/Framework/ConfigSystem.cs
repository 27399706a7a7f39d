using System.Collections;
using System.Collections.Generic;
using System.IO;
using UnityEngine;

namespace Framework
{
    /// <summary>
    /// Config tables are the text assets Resources/Config/&lt;table&gt;: one JSON object keyed by
    /// row id. The tables listed are read in Prepare, any other on first use.
    /// </summary>
    public class ConfigSystem : SystemBase
    {
        public string[] tables = new string[0];

        private Dictionary<string, JsonObject> configs = new Dictionary<string, JsonObject>();

        // aes-256-cbc: a 32-byte key and a 16-byte IV.
        private const string cryptName = "aes-256-cbc";
        private const string cryptKey = "framework.config.file.crypt.key!";
        private const string cryptIV = "framework.iv.16b";
        private BaseCrypt crypt;

        public override IEnumerator Prepare()
        {
            foreach (string table in tables)
            {
                GetJson(table);
            }
            return base.Prepare();
        }

        /// <summary>
        /// The whole table, or null when there is no such table.
        /// </summary>
        public JsonObject GetJson(string table)
        {
            JsonObject json;
            if (!configs.TryGetValue(table, out json))
            {
                TextAsset asset = Resources.Load<TextAsset>("Config/" + table);
                if (asset && !string.IsNullOrEmpty(asset.text))
                    json = JSON.DeserializeObject<JsonObject>(asset.text);
                configs[table] = json;
            }
            return json;
        }

        /// <summary>
        /// A row of the table, or null when the table or the row is not there.
        /// </summary>
        public JsonObject GetJson(string table, string id)
        {
            JsonObject json = GetJson(table);
            object row;
            if (json != null && id != null && json.TryGetValue(id, out row))
                return (JsonObject)row;
            return null;
        }

        public string DecryptFile(byte[] data)
        {
            return Common.Bytes2String(Crypt.Decrypt(data));
        }

        public void EncryptFile(string data, string path)
        {
            File.WriteAllBytes(path, Crypt.Encrypt(Common.String2Bytes(data)));
        }

        private BaseCrypt Crypt
        {
            get
            {
                if (crypt == null)
                    crypt = CryptFactory.Create(cryptName, Common.String2Bytes(cryptKey), Common.String2Bytes(cryptIV));
                return crypt;
            }
        }
    }
}
