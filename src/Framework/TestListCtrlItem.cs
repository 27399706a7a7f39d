/*
 * List item test view that logs each lifecycle callback with its index and fills its child text
 * fields from an attached Data record. Initialization writes the current time and an update
 * replaces it with fixed text. Both copy the record's number and description when the item carries
 * one. Button selections call back into the owning list to remove this item, insert an item or
 * replace this item's data.
 */
using Framework;
using UnityEngine;

namespace Framework
{
    public class TestListCtrlItem : ListCtrlItem
    {
        public override void OnInit()
        {
            print(string.Format("TestListCtrlItem[{0}] OnInit", Index));
            
            // The time shows minutes, seconds and milliseconds, e.g. 07:42.315, marking when the
            // item was last initialized.
            GetChild<TextCtrl>("time").SetTextRaw(System.DateTime.Now.ToString("mm:ss.fff"));

            // The cast throws if the item data is of another type, while null data leaves the id
            // and desc fields as they were.
            var data = (Data)this.data;
            if (data != null)
            {
                GetChild<TextCtrl>("id").SetTextRaw(data.i.ToString());
                GetChild<TextCtrl>("desc").SetTextRaw(data.desc);
            }
        }
        public override void OnReset()
        {
            print(string.Format("TestListCtrlItem[{0}] OnReset", Index));
            
        }

        public override void OnUpdate()
        {
            print(string.Format("TestListCtrlItem[{0}] OnUpdate", Index));

            GetChild<TextCtrl>("time").SetTextRaw("Updated!");
            var data = (Data)this.data;
            if (data != null)
            {
                GetChild<TextCtrl>("id").SetTextRaw(data.i.ToString());
                GetChild<TextCtrl>("desc").SetTextRaw(data.desc);
                
            }
        }

        public class Data
        {
            public int i;
            public string desc;
            public Data(int i,string desc)
            {
                this.i = i;
                this.desc = desc;
            }
        }

        public override void OnSelect(string name)
        {
            print(string.Format("TestListCtrlItem[{0}] OnSelect[{1}]", Index, name));
            
            if (name == "btnRemove")
            {
                list.RemoveItem(this);
            }
            if (name == "btnInsert")
            {
                list.AddItem(0, Index + 1);
            }
            if (name == "btnUpdate")
            {
                list.UpdateItem(Index, new Data(999, "Updated"));
            }
        }
    }
}
