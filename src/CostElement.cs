/*
 * Serializable pairing of a stuff type with an integer amount; the parameterless constructor
 * leaves both at their defaults.
 */
using System;

[Serializable]
public class CostElement
{
    #region PUBLIC_MEMBERS

    public StuffType Stuff;
    public int Amount;

    #endregion

    #region PUBLIC_METHODS

    public CostElement() { }

    public CostElement(StuffType stuff, int amount)
    {
        Stuff = stuff;
        Amount = amount;
    }

    #endregion
}
