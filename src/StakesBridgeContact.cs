using UnityEngine;

/// <summary>
/// A contact of the lost souls' bridge; showing and hiding switch its object on and off.
/// </summary>
public class StakesBridgeContact : BasicObject
{
    //methods

    void Start()
    {
        StartBase();
    }

    void Update()
    {
        if (!UpdateBase()) return;
    }

    public void Show()
    {
        OwnActivate();
    }

    public void Hide()
    {
        OwnDeactivate();
    }
}
