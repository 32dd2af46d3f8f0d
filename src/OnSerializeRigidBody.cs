/*
 * Which rigidbody values to serialize: velocity only, angular velocity only, or all.
 */
using UnityEngine;

public enum OnSerializeRigidBody
{
	OnlyVelocity,
	OnlyAngularVelocity,
	All
}
