/*
 * Holds one hit's outcome: damage dealt, HP recovered and the effect tag that goes with it.
 */
using UnityEngine;

public class DamageResult
{
	public enum DAMAGE_EFFECT
	{
		NONE,
		HEAL,
		CRITICAL,
		BUFF,
		DEBUFF,
		WEAK,
		RESIST,
		ABSORB
	};
	public float Damage;
	public float RecoverHp;
	
	public DAMAGE_EFFECT Effect;
	public DamageResult(float damage,float recover,DAMAGE_EFFECT ef)
	{
		Damage = damage;
		RecoverHp = recover;
		Effect=ef;
	}
}
