/*
 * An ItemNote subclass with no members of its own; it inherits the scaling, text and enable
 * behaviour unchanged.
 */
using UnityEngine;

public class NormalNote : ItemNote
{
	
}
