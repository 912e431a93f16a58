/*
 * Tool kinds, with None first as the zero default.
 */
using UnityEngine;
using CallaDex.Core;

namespace CallaDex.Resource
{
    public enum ToolType
    {
        None,
        Pickaxe,
        Shovel,
        Axe,
        Sword,
        Bow
    }
}
