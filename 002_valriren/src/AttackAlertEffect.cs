/*
 * Plays an attack-alert animation on the attached tk2d sprite animator, using the friend clip or
 * the enemy clip depending on the relationship; any other relationship plays nothing.
 */
using UnityEngine;
using valriren ;

public class AttackAlertEffect : MonoBehaviour {
	tk2dSpriteAnimator tkAnimator ;
	public string friendAttackAlertClip = string.Empty ;
	public string enemyAttackAlertClip = string.Empty ;
	void Awake()
	{
		tkAnimator = GetComponent<tk2dSpriteAnimator>() ;
	}
	public void SetAlertType( RelationShip rs )
	{
		if( null == tkAnimator ) return ;
		switch( rs )
		{
			case RelationShip.Enemy :
				tkAnimator.Play( enemyAttackAlertClip ) ;
			break ;
			case RelationShip.Friend :
				tkAnimator.Play( friendAttackAlertClip ) ;
			break ;
		}
	}
}
