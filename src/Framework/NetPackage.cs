/*
 * Base network message that is packed by its format's packer and sent through App.Net.
 */
using UnityEngine;



namespace Framework

{

    public class NetPackage

    {

        public NetPackage() {

        }



        public virtual NetPacking GetNetPacking() {

            return null;

        }



        public virtual void Handle() {

        }



        public virtual void Send() {

            App.Net.Send(this.Pack());

        }



        public virtual byte[] Pack() {

            // The base GetNetPacking returns null, so subclasses must override it before Pack
            // works.
            return this.GetNetPacking().Pack(this);

        }

    }

}
