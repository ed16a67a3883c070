/*
 * A unit tied to chunk areas, with touching, targeting, moving and team joining cleared. Every
 * update it asks WarOfChunkSys whether its position is on a chunk. Entering a chunk turns on AI,
 * mesh and fog revealer; leaving turns off AI, calls battle.Die and hides the renderers. It starts
 * inactive with AI off. Its enemy queries use an assigned UnitSearchAgent and prefer a Unit over
 * other BaseUnits.
 */
using System.Collections.Generic;
using UnityEngine;

namespace valriren
{
  //地刺兵种
  //基本行为目前只有找攻击对象
  public class Unit_ArmsSpike : Unit
  {
    public Unit_ArmsSpike()
    {
    }

    public override UnitIDEnum unitID
    {
      get
      {
        return UnitIDEnum.AU_Spike;
      }
    }

    public UnitSearchAgent unitSearchAgent;

    protected bool _isActive;
    public bool isActive
    {
      get
      { return _isActive; }
      set
      { _isActive = value; }
    }

    protected bool isOnChunk;

    protected MeshRenderer mesh;
    protected FOWRevealer fowRenderer;

    protected List<BaseUnit> searchResult = new List<BaseUnit>();

    protected override void InitUnitAnimation()
    {
      base.InitUnitAnimation();
      // Run and Stand get a "_N" suffix, and Walk reuses the suffixed Stand clip; Walk is assigned
      // after Stand so it picks up the suffix.
      m_animationDict[UnitAnimation.Run] = m_animationDict[UnitAnimation.Run] + "_N";
      m_animationDict[UnitAnimation.Stand] = m_animationDict[UnitAnimation.Stand] + "_N";
      m_animationDict[UnitAnimation.Walk] = m_animationDict[UnitAnimation.Stand];
    }

    protected override void OnUpdate()
    {
      base.OnUpdate();
      CheckChunk();
    }

    protected override void OnStart()
    {
      base.OnStart();
      // Starts inactive with AI off; because _isActive is false here, the first CheckChunk on a
      // chunk runs ActiveSpike.
      if (aiOwner)
        aiOwner.EnableAI(false);
      _isActive = false;
      mesh = GetComponent<MeshRenderer>();
      fowRenderer = GetComponent<FOWRevealer>();
    }

    protected void ActiveSpike()
    {
      // Guarded by isActive, so a repeated call does nothing.
      if (isActive)
        return;
      isActive = true;
      if (aiOwner)
        aiOwner.EnableAI(true);
      if (mesh)
        mesh.enabled = true;

      if (fowRenderer)
        fowRenderer.enabled = true;
    }

    protected void InActiveSpike()
    {
      if (!isActive)
        return;
      isActive = false;
      if (aiOwner)
        aiOwner.EnableAI(false);
      // Leaving a chunk kills the unit through battle.Die before its renderers are hidden.
      if (battle)
        battle.Die();

      if (fowRenderer)
        fowRenderer.enabled = false;
      if (mesh)
        mesh.enabled = false;
    }

    protected void CheckChunk()
    {
      // Polled on every OnUpdate; only a change between on and off a chunk triggers activation or
      // deactivation.
      isOnChunk = LevelSingleton<WarOfChunkSys>.Instance.isOnWarOfChunk(unitTransform.position);
      if (isActive && !isOnChunk)
        InActiveSpike();
      else if (!isActive && isOnChunk)
        ActiveSpike();
    }

    public override GameObject enemyInAttackRange
    {
      get
      {
        if (unitSearchAgent == null)
        {
          return null;
        }
        // The shared search is pointed at this unit before searching, and the result is read from
        // the reused searchResult list.
        unitSearchAgent.unitSearch.agent = this;
        unitSearchAgent.unitSearch.Search(ref searchResult);
        if (searchResult.Count > 0)
        {
          // Returns the first Unit found, or else the first result of any kind. It returns null
          // when nothing is found or no agent is assigned.
          for (int i = 0; i < searchResult.Count; i++)
          {
            if (searchResult[i] is Unit)
              return searchResult[i].gameObject;
          }
          return searchResult[0].gameObject;
        }
        return null;
      }
    }

    public override GameObject enemyInSearchRange
    {
      get
      {
        if (unitSearchAgent == null)
        {
          return null;
        }
        // Same search and choice as enemyInAttackRange.
        unitSearchAgent.unitSearch.agent = this;
        unitSearchAgent.unitSearch.Search(ref searchResult);
        if (searchResult.Count > 0)
        {
          for (int i = 0; i < searchResult.Count; i++)
          {
            if (searchResult[i] is Unit)
              return searchResult[i].gameObject;
          }
          return searchResult[0].gameObject;
        }
        return null;
      }
    }

    /// <summary>
    /// Touches are ignored; canTouch is also cleared in InitMask.
    /// </summary>
    public override void OnTouchMe(Vector2 touchPos, Player p)
    {
    }

    protected override void CleanUp()
    {
      base.CleanUp();

      // Drops leftover search results after the base clean-up.
      searchResult.Clear();
    }


    protected override void InitMask()
    {
      base.InitMask();
      this.ClearMask(UnitMask.canTouch);
      this.ClearMask(UnitMask.canBeTargeted);
      this.ClearMask(UnitMask.canMove);
      this.ClearMask(UnitMask.CanJoinTeam);
    }

  }

}
