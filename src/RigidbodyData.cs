/*
 * Holds labeled 2D rigidbody settings: body type, gravity, and mass and drag that default to 1.
 */
using static Data;
using UnityEngine;

public class RigidbodyData
{
	[Info(Name="类型")]
	public RigidbodyType2D type; //类型

	[Info(Name="重力")]
	public double gravity; //重力
	
	[Info(Name="质量")]
	public float mass=1;//质量

	[Info(Name="阻力")]
	public float drag=1;//阻力


}
