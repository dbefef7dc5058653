/*
 * Describes one attack in effect on a player: its block type, start time, duration and attacking
 * player. Equality and hashing look only at the type, so two attacks of the same type are equal
 * whatever their other fields hold.
 */
using System;
using Microsoft.Xna.Framework;

namespace BatLBlocks
{
    /// <summary>
    /// A quick active attack class, compared by its attack type only.
    /// </summary>
    public class ActiveAttack : IEquatable<ActiveAttack>
    {
        public TetrisGrid.BlockTypes attackType;
        public GameTime attackStart;
        public int attackDuration;
        public PlayerIndex attacker;

        public ActiveAttack(TetrisGrid.BlockTypes type)
        {
            attackType = type;
        }

        public bool Equals(ActiveAttack type)
        {
            if (type == null)
            {
                return false;
            }
            return attackType == type.attackType;
        }

        /// <summary>
        /// Returns the type's enum value, which keeps equal attacks on equal hash codes.
        /// </summary>
        public override int GetHashCode()
        {
            return (int)attackType;
        }

        public override bool Equals(object obj)
        {
            ActiveAttack objAsAttack = obj as ActiveAttack;
            if (objAsAttack == null)
            {
                return false;
            }
            else
            {
                return Equals(objAsAttack);
            }
        }
    }
}
