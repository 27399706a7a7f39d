/*
 * The constructor copies the value of a public field named sid on the runtime type into _id, and
 * PJsonRet adds errno and errmsg.
 */
namespace Framework
{
    public class PJson : NetPackage
    {
        public string _id;

        public PJson():base(){
            _id = (string)GetType().GetFieldValue("sid");
        }

        public override NetPacking GetNetPacking(){
            return NetPackingJson.Instance;
        }
    }

    public class PJsonRet : PJson 
    {
        public int errno;
        public string errmsg;
    }
}
