/*
 * Serializable weapon settings for a unit: damage, seconds between attacks, range, weapon type, an
 * optional projectile prefab, a hit buff, and hitBuffProbability, which defaults to 1.
 */
using System;
using UnityEngine;

namespace valriren
{
    [Serializable]
    public class Weapon
    {
        //Projectile is not necessary
        public GameObject projectilePrefab;

        public Buff hitBuff;                    

        public float damage = 10;                                                   //单位武器造成的伤害

        public float attackInterval = 1f;                                           //攻击间隔秒数

        public float attackRange = 100f;                                            //攻击范围
        

        public WeaponType weaponType = WeaponType.Melee_Ground;                     //武器类型:如近战对地、近战对空、远程对地、远程对空
        

        public float hitBuffProbability = 1;                                        //命中概率
    }
}
