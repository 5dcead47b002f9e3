/*
 * Declares an abstract table base that maps keys to Colors, and a string-keyed variant that can be
 * created as an asset from the menu.
 */
using Rentetor.Tools.Tables.Generic;
using UnityEngine;

namespace Rentetor.Tools.GUI
{
    public abstract class ColorTable<T> : ValueTable<T, Color>
    {
    }

    [CreateAssetMenu(fileName = "IdColorTable", menuName = "Rentetor/Tables/IdColorTable")]
    public class IdColorTable : ColorTable<string>
    {
    }
}
