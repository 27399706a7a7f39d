using System.Collections;
using UnityEngine;



namespace Framework

{

    public class LoadRes: LoadWrapper

    {

        public const string RES_PREFIX = "res://";



        public LoadRes(string url)

        {

            if (url.StartsWith(RES_PREFIX))

                url = url.Substring(RES_PREFIX.Length);



            opr = Resources.LoadAsync(url);

        }



        public override float Progress

        {

            get { return opr.progress; }

        }



        public override bool IsDone

        {

            get { return opr.isDone; }

        }



        public override object Operation

        {

            get { return opr; }
        }



        public Object LoadedObject

        {

            get { return opr.asset; }

        }



        public static Object LoadSync(string url)

        {

            if (url.StartsWith(RES_PREFIX))

                url = url.Substring(RES_PREFIX.Length);



            return Resources.Load(url);

        }



        public override IEnumerator Load()

        {

            // Yields the ResourceRequest, so the caller's coroutine resumes only once the asset is
            // loaded.
            yield return opr;

        }



        private ResourceRequest opr;

    }

}
