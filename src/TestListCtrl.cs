/*
 * On start, calls AddItem twenty times on the list control, removes the item returned for index 0
 * and then passes three data records to UpdateData.
 */
using System.Collections.Generic;
using UnityEngine;

public class TestListCtrl : MonoBehaviour
{
    public Framework.ListCtrl listCtrl0;

    private void Start()
    {
        _ListCtrl();
    }
    private void _ListCtrl()
    {
        // The records are typed as object, and TestListCtrlItem casts each one back to its Data
        // class.
        List<object> data = new List<object>()
        {
            new Framework.TestListCtrlItem.Data(1, "this is adfan"),
            new Framework.TestListCtrlItem.Data(2, "this is joy"),
            new Framework.TestListCtrlItem.Data(3, "this is mario"),
        };

        for (int i = 0; i < 20; i++)
        {
            listCtrl0.AddItem(0);
        }

        var item = listCtrl0.GetItem(0);
        listCtrl0.RemoveItem(item);

        listCtrl0.UpdateData(data);

        print( "_ListCtrl" );
    }
}
