/*
 * Holds a level's income, expense and balance as plain integers. All three start at zero and Clear
 * resets them.
 */
using UnityEngine;

namespace valriren
{
    public class EconomyStat
    {
        public EconomyStat()
        {
            Income = 0;
            Expense = 0;
            Balance = 0;
        }

        public int Income { get; set; }             //经济收入
        public int Expense { get; set; }            //经济支出
        public int Balance { get; set; }            //经济余额

        public void Clear()
        {
            Income = 0;
            Expense = 0;
            Balance = 0;
        }
    }
}
