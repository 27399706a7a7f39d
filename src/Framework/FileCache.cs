/*
 * Persists a string-to-string cache as a single encrypted file inside RootPath. Load is a
 * coroutine that reads the file if it exists, decrypts it through App.Config and deserializes it
 * into the cache. Save serializes the cache and writes it back encrypted. RootPath must be set
 * before either call.
 */
using System.Collections;



namespace Framework

{

    public class FileCache: CacheBase<string, string>

    {

        public FileCache()

        {

        }

        public string RootPath { get; set; }

#pragma warning disable 

        public IEnumerator Load()

        {

            var dataPath = FileUtility.PathCombine(RootPath, dataFile);

            if (FileUtility.FileExists(dataPath))

            {

                yield return FileUtility.FileAllBytes(dataPath, delegate (byte[] d)

                {

                    var data = App.Config.DecryptFile(d);

                    Deserialize(data);

                });

            }

        }



        public void Save()

        {
            var data = Serialize();
            var dataPath = FileUtility.PathCombine(RootPath, dataFile);

            App.Config.EncryptFile(data, dataPath);

        }



        private const string dataFile = "__data.txt";

    }

}
