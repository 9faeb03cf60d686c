/*
 * Wall-mounted facility type that adds nothing to NormalFacility's setup.
 */
using UnityEngine;

public class WallDecoration : NormalFacility
{
}
