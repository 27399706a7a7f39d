/*
 * Contract for pooled objects: a pool key plus hooks for init and removal.
 */
namespace Framework
{
    public interface IObjectPoolEntity
    {
        object __Key { get; set; }
        void __OnInit();
        void __OnRemove();
    }
}
