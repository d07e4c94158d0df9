/*
 * An empty subclass that inherits all its behaviour from I2BasePersistentStorage.
 */
using UnityEngine;

namespace I2.Loc
{
    public class I2CustomPersistentStorage : I2BasePersistentStorage
    {

    }
}
