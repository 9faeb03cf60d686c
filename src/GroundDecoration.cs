/*
 * Floor facility type that adds nothing to NormalFacility's name-label setup.
 */
using UnityEngine;

public class GroundDecoration : NormalFacility 
{
}
