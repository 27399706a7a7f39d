/*
 * On awake, sets the children of the page child as the tab control's pages, then selects and shows
 * the first page. Selection changes are logged.
 */
using Framework;
using UnityEngine;

public class TestTabCtrl : MonoBehaviour
{
    public TabCtrl tabCtrl;
    
    public void OnSelectChanged( int i, bool b )
    {
        print( "tab sel:" + i  + ", " + b);
    }

    private void Awake()
    {
        tabCtrl.pages = transform.FindChild("page").GetChildrenObject();
        tabCtrl.CurSel = 0;
        tabCtrl.ShowPage(0);
    }
}
