/*
 * Reads one chosen property of the agent's unit into a blackboard variable. The unit is cached at
 * init as a Unit, so an agent whose BaseUnit is not a Unit makes every run fail. Each case writes
 * either saveAsObject or saveAsVector. When the unit lacks the battle, command or subtype that
 * case needs, the variable is reset to null or Vector3.zero, so no stale value survives. Any run
 * that finds the unit succeeds.
 */
using UnityEngine;
using NodeCanvas;
using NodeCanvas.Variables;

using valriren;

[NodeCanvas.Category(	"#Siege.Unit" )]
[NodeCanvas.Name    (	"Get Unit Property" )]
public class Action_GetUnitProperty : ActionTask
{
	/// <summary>
	/// Input only for ArmsHiveFighter_RandomPos, where it is passed to randomFlyPos; the other
	/// cases ignore it.
	/// </summary>
	public BBGameObject paramObject		= new BBGameObject();
	public BBGameObject saveAsObject	= new BBGameObject();
	public BBVector saveAsVector		= new BBVector();
	/// <summary>
	/// Cases that read the current command match its runtime type, so a unit running a different
	/// command yields the empty value.
	/// </summary>
	public UnitProperty unitProperty 	= UnitProperty.ForceAttackTarget;

	protected override string info
	{
		get
		{
			return "Get " + unitProperty;
		}
	}

	protected Unit unit; 

	protected override string OnInit()
	{
		if( agent )
		{
			unit = UnitManager.GetUnit( agent.gameObject ) as Unit;
		}
		return null;
	}

	protected override void OnExecute()
	{
		if( unit == null )
		{
			EndAction( false );
			return;
		}

		// ForceMovePos, MoveAttackPos, ArmsHiveFighter_RandomPos and AreaDefendCenter write
		// saveAsVector. Every other case writes saveAsObject and leaves the vector untouched.
		switch( unitProperty )
		{
		case UnitProperty.EnemyTarget:
			if( unit.battle != null )
			{
				saveAsObject.value = unit.battle.enemyObject;
			}
			else
			{
				saveAsObject.value = null;
			}
			break;
		case UnitProperty.ForceAttackTarget:
			UnitCommand_ForceAttack attack = unit.currentCommand as UnitCommand_ForceAttack;
			if( attack != null )
			{
				saveAsObject.value = attack.forceAttackTarget;
			}
			else
			{
				saveAsObject.value = null;
			}
			break;
		case UnitProperty.ForceMovePos:
			UnitCommand_ForceMove force = unit.currentCommand as UnitCommand_ForceMove;
			if( force != null )
			{
				saveAsVector.value = force.forceMovePos;
			}
			else
			{
				saveAsVector.value = Vector3.zero;
			}
			break;
		case UnitProperty.MoveAttackPos:
			UnitCommand_MoveAttack move = unit.currentCommand as UnitCommand_MoveAttack;
			if( move != null )
			{
				saveAsVector.value = move.moveAttackPos;
			}
			else
			{
				saveAsVector.value = Vector3.zero;
			}
			break;
			// Both hive-fighter cases require the unit's runtime type to be Unit_ArmsHiveFighter;
			// any other unit gets the empty value.
			case UnitProperty.ArmsHiveFighter_RandomPos:
			if( unit is Unit_ArmsHiveFighter )
			{
				saveAsVector.value = (unit as Unit_ArmsHiveFighter).randomFlyPos(paramObject.value);
			}
			else
			{
				saveAsVector.value = Vector3.zero;
			}
			break;
		case UnitProperty.ArmsHiveFighter_HiveSpawnPoint:
			if( unit is Unit_ArmsHiveFighter )
			{
				saveAsObject.value = ( unit as Unit_ArmsHiveFighter ).hiveSpawnPoint;
			}
			else
			{
				saveAsObject.value = null;
			}
			break;
		case UnitProperty.TauntTarget:
			// unit is already known non-null here; battle may be null.
			if( unit.battle != null )
			{
				saveAsObject.value = unit.battle.taunter;
			}
			else
			{
				saveAsObject.value = null;
			}
			break;
		case UnitProperty.AreaDefendCenter:
			if( unit.currentCommand is UnitCommand_AreaDefend )
			{
				saveAsVector.value = ( unit.currentCommand as UnitCommand_AreaDefend ).defendAreaCenter;
			}
			else
			{
				saveAsVector.value = Vector3.zero;
			}
			break;
		case UnitProperty.FollowProtectTarget:
			if( unit.currentCommand is UnitCommand_FollowProtect )
			{
				saveAsObject.value = ( unit.currentCommand as UnitCommand_FollowProtect ).protectTarget;
			}
			else
			{
				saveAsObject.value = null;
			}
			break;
		}
		
		EndAction( true );
	}

	public enum UnitProperty
	{
		EnemyTarget,
		ForceAttackTarget,
		ForceMovePos,
		MoveAttackPos,
		ArmsHiveFighter_RandomPos,
		ArmsHiveFighter_HiveSpawnPoint,
		TauntTarget,
		AreaDefendCenter,
		FollowProtectTarget
	}
}
