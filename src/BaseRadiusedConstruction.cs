/*
 * Positions the node's radius shape at the node centre once base initialisation has run and shows
 * it by default. Subclasses can override ShowRadiusOnInit to change that, and callers can toggle
 * or highlight the shape later.
 */
using UnityEngine;

public class BaseRadiusedConstruction : BaseConstruction
{
    public override void Init(ConstructionData config, BaseNode baseNode)
    {
        base.Init(config, baseNode);

        BaseNode.RadiusShape.transform.position = BaseNode.Center;
        BaseNode.RadiusShape.Init(config);

        ShowRadiusOnInit();
    }

    protected virtual void ShowRadiusOnInit()
    {
        ShowRadius(true);
    }
    
    public void ShowRadius(bool isShow)
    {
        BaseNode.RadiusShape.gameObject.SetActive(isShow);
    }
    
    public void HighlightRadius(bool isHighlight)
    {
        BaseNode.RadiusShape.Highlight(isHighlight);
    }
}
