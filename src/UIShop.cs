using System.Collections.Generic;
using Framework;

/// <summary>
/// Shop listing every thing with a price, filtered by the chosen tab the way the bag is; Param
/// picks the tab.
/// </summary>
public class UIShop : UIWindow
{
    public ListCtrl list;
    public TabCtrl tab;

    public void OnTab(int i)
    {
        Thing.ThingType type = UIPageBag.TabType(i);
        List<object> things = new List<object>();
        JsonObject json = App.Config.GetJson("thing");
        foreach (string tid in json.Keys)
        {
            Thing thing = ThingFactory.Create(tid);
            if (thing.Price > 0 && (thing.type & type) != 0)
            {
                things.Add(thing);
            }
        }
        list.UpdateData(things);
    }

    public override void OnShow()
    {
        tab.CurSel = Param.AsInt();
    }
}
