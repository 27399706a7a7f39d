/*
 * Abstract message format. Subclasses turn objects into bytes with Pack and split received bytes
 * with Unpack, and they report decoded messages to onMsg listeners through EmitMsg. Encode and
 * Decode return their input unchanged. AddPackage maps a message id to a type, keeping the first
 * mapping and logging a warning when the id repeats. MsgHeartBeat is null unless a subclass
 * overrides it.
 */
using System.Collections.Generic;
using UnityEngine;



namespace Framework

{

    public abstract class NetPacking

    {

        public event EventDelegate onMsg;



        protected NetPacking()

        {

        }



        public abstract byte[] Pack(object data);



        public abstract byte[][] Unpack(byte[] data);



        public byte[] Encode(byte[] data)

        {

            return data;

        }



        public byte[] Decode(byte[] data)

        {

            return data;

        }



        public virtual void AddPackage(string id, System.Type t)

        {

            if (!msgPackages.ContainsKey(id))

                msgPackages[id] = t;

            else

                Debug.LogWarning(

                    string.Format("msg package [{0}] has been set: {1} -> {2}",

                    id, msgPackages[id].ToString(), t.ToString()

                    ));

        }



        public virtual byte[] MsgHeartBeat

        {

            get { return null; }

        }



        protected bool EmitMsg(params object[] args)

        {

            if (onMsg != null)

            {

                onMsg(args);

                return true;

            }

            // Returning false tells the subclass that no listener received the message.
            return false;

        }



        protected Dictionary<string, System.Type> msgPackages = new Dictionary<string, System.Type>();

    }

}
