/*
 * Combinable tile flip and rotate bits, all in the top byte.
 */
using UnityEngine;

[System.FlagsAttribute, System.SerializableAttribute]
public enum tk2dTileFlags
{
    None   = 0x00000000,
    FlipX  = 0x01000000,
    FlipY  = 0x02000000,
    Rot90  = 0x04000000,
}
