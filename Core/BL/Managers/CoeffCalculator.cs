/*
 * Computes combined odds for accumulator and system bets from a list of per-selection
 * coefficients. A static table of rows, each with an id, a combination size, a variant count and
 * an offset, decides what is offered: GetBetSystems returns every row whose offset equals the
 * number of coefficients, while GetExpressSystem takes the row with offset -1. A system
 * coefficient is the sum of products over all subsets of the row's size, found by the recursive
 * Sum, divided by the variant count and rounded to four places. The express coefficient is the
 * plain product. The table is built once and never changed afterwards.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Core.BL.Managers
{
    public static class CoeffCalculator
    {
        #region CoeffChaRef
        /// <summary>
        /// One table row. Combs is the size of each subset whose coefficients are multiplied,
        /// Variants is the divisor that also becomes the bet count, and Offset is the selection
        /// count the row applies to.
        /// </summary>
        private class SystemEntry
        {
            public SystemEntry(int Id, int combs, int variants, int offset)
            {
                this.Id = Id;
                this.Combs = combs;
                this.Variants = variants;
                this.Offset = offset;
            }
            public int Id;
            public int Combs;
            public int Variants;
            public int Offset;
        }

        /// <summary>
        /// For rows with a non-negative offset, Variants equals the number of ways to pick Combs of
        /// Offset coefficients, so the division in CalculateSystemCoeff gives an average; for
        /// example, row 17 has Combs 3, Offset 4 and Variants 4. The two negative offsets can never
        /// equal a count in GetBetSystems.
        /// </summary>
        private static List<SystemEntry> ktCoeffs = new List<SystemEntry>() {
            new SystemEntry(   1, 1,    1, -2),
            new SystemEntry(   2, 1,    1, -1),

            new SystemEntry(   3, 2,    3, 3),
            new SystemEntry(   4, 2,    6, 4),
            new SystemEntry(   5, 2,   10, 5),
            new SystemEntry(   6, 2,   15, 6),
            new SystemEntry(   7, 2,   21, 7),
            new SystemEntry(   8, 2,   28, 8),
            new SystemEntry(   9, 2,   36, 9),
            new SystemEntry(  10, 2,   45, 10),
            new SystemEntry(  11, 2,   55, 11),
            new SystemEntry(  12, 2,   66, 12),
            new SystemEntry(  13, 2,   78, 13),
            new SystemEntry(  14, 2,   91, 14),
            new SystemEntry(  15, 2,  105, 15),
            new SystemEntry(  16, 2,  120, 16),

            new SystemEntry(  17, 3,    4, 4),
            new SystemEntry(  18, 3,   10, 5),
            new SystemEntry(  19, 3,   20, 6),
            new SystemEntry(  20, 3,   35, 7),
            new SystemEntry(  21, 3,   56, 8),
            new SystemEntry(  22, 3,   84, 9),
            new SystemEntry(  23, 3,  120, 10),
            new SystemEntry(  24, 3,  165, 11),
            new SystemEntry(  25, 3,  220, 12),
            new SystemEntry(  26, 3,  286, 13),
            new SystemEntry(  27, 3,  364, 14),
            new SystemEntry(  28, 3,  455, 15),
            new SystemEntry(  29, 3,  560, 16),

            new SystemEntry(  30, 4,    5, 5),
            new SystemEntry(  31, 4,   15, 6),
            new SystemEntry(  32, 4,   35, 7),
            new SystemEntry(  33, 4,   70, 8),
            new SystemEntry(  34, 4,  126, 9),
            new SystemEntry(  35, 4,  210, 10),
            new SystemEntry(  36, 4,  330, 11),
            new SystemEntry(  37, 4,  495, 12),
            new SystemEntry(  38, 4,  715, 13),
            new SystemEntry(  39, 4, 1001, 14),

            new SystemEntry(  40, 5,    6, 6),
            new SystemEntry(  41, 5,   21, 7),
            new SystemEntry(  42, 5,   56, 8),
            new SystemEntry(  43, 5,  126, 9),
            new SystemEntry(  44, 5,  252, 10),
            new SystemEntry(  45, 5,  462, 11),
            new SystemEntry(  46, 5,  792, 12),

            new SystemEntry(  47, 6,    7, 7),
            new SystemEntry(  48, 6,   28, 8),
            new SystemEntry(  49, 6,   84, 9),
            new SystemEntry(  50, 6,  210, 10),
            new SystemEntry(  51, 6,  462, 11),
            new SystemEntry(  52, 6,  924, 12),

            new SystemEntry(  53, 7,    8, 8),
            new SystemEntry(  54, 7,   36, 9),
            new SystemEntry(  55, 7,  120, 10),
            new SystemEntry(  56, 7,  330, 11),
            new SystemEntry(  57, 7,  792, 12),

            new SystemEntry(  58, 8,    9, 9),
            new SystemEntry(  59, 8,   45, 10),
            new SystemEntry(  60, 8,  165, 11),
            new SystemEntry(  61, 8,  495, 12),

            new SystemEntry(  62, 9,   10, 10),
            new SystemEntry(  63, 9,   55, 11),
            new SystemEntry(  64, 9,  220, 12),
            new SystemEntry(  65, 9,  715, 13),

            new SystemEntry(  66, 10,  11, 11),
            new SystemEntry(  67, 10,  66, 12),
            new SystemEntry(  68, 10, 286, 13),

            new SystemEntry(  69, 11,  12, 12),
            new SystemEntry(  70, 11,  78, 13),
            new SystemEntry(  71, 11, 364, 14),

            new SystemEntry(  72, 12,  13, 13),
            new SystemEntry(  73, 12,  91, 14),
            new SystemEntry(  74, 12, 455, 15),

            new SystemEntry(  75, 13,  14, 14),
            new SystemEntry(  76, 13, 105, 15),
            new SystemEntry(  77, 13, 560, 16),

            new SystemEntry(  78, 14,  15, 15),
            new SystemEntry(  79, 14, 120, 16),

            new SystemEntry(  80, 15,  16, 16),
        };
        #endregion

        public static IEnumerable<CommonBetSystem> GetBetSystems(IEnumerable<decimal> coeffsCollection)
        {
            var systems = new List<CommonBetSystem>();

            // Four coefficients select rows 4 (pairs, 6 variants) and 17 (triples, 4 variants);
            // fewer than three or more than sixteen select none, giving an empty result.
            foreach (var item in ktCoeffs.Where(o => o.Offset == coeffsCollection.Count()))
            {
                var ent = new CommonBetSystem();
                ent.Id = item.Id;
                ent.VariantsCount = item.Variants;
                ent.OverallCoefficientValue = CalculateSystemCoeff(item.Combs, ent.VariantsCount, coeffsCollection);
                systems.Add(ent);
            }

            return systems;
        }

        /// <summary>
        /// Uses the first row with offset -1; if there were none, a default object with no id,
        /// coefficient or sum would be returned.
        /// </summary>
        public static CommonBetSystem GetExpressSystem(IEnumerable<decimal> coeffsCollection, decimal summ, bool IsLive)
        {
            var commonSystem = ktCoeffs.Where(o => o.Offset == -1).FirstOrDefault();
            var expressSystem = new CommonBetSystem();
            if (commonSystem != null)
            {
                expressSystem.Id = commonSystem.Id;
                expressSystem.OverallCoefficientValue = CalculateExpressCoeff(coeffsCollection, IsLive);
                expressSystem.VariantsCount = commonSystem.Variants;
                expressSystem.Sum = summ;
            }
            return expressSystem;
        }

        public static decimal CalculateExpressCoeff(IEnumerable<decimal> coeffsCollection, bool IsLive)
        {
            // An empty collection yields 0 rather than the empty product 1.
            if (coeffsCollection.Count() < 1)
                return 0;

            decimal p = 1;
            foreach (var item in coeffsCollection)
            {
                p = p * item;
            }
            // Live odds are truncated toward zero to four places while others are rounded, so a
            // product of 1.23456 gives 1.2345 when live and 1.2346 otherwise.
            if (IsLive)
                return (Decimal)((long)(p * 10000.0m)) / 10000.0m;
            return Math.Round(p, 4);
        }

        /// <summary>
        /// Keys the coefficients from 1 so Sum can index them by position, then averages the subset
        /// products. For 2, 3 and 4 with expressSize 2 and betsNumber 3, Sum gives 6 + 8 + 12 = 26
        /// and the result is 8.6667. A betsNumber of 0 throws on the decimal division.
        /// </summary>
        public static decimal CalculateSystemCoeff(long expressSize, long betsNumber, IEnumerable<decimal> coeffsCollection)
        {
            var list = new Dictionary<long, decimal>();

            for (int i = 0; i < coeffsCollection.Count(); i++)
            {
                list[i + 1] = coeffsCollection.ElementAt(i);
            }
            return Math.Round(Sum(1, expressSize, list) / betsNumber, 4);
        }

        /// <summary>
        /// Combinations Recurtion :)
        /// </summary>
        /// <param name="a">index to start taking from</param>
        /// <param name="c">number of coefficients still to take</param>
        /// <param name="d">Coeffs collection</param>
        private static decimal Sum(long a, long c, Dictionary<long, decimal> d)
        {
            // Nothing more to take contributes the empty product 1, which completes a subset.
            if (c == 0)
                return 1;

            // The indices ran out before enough coefficients were taken, so this branch adds
            // nothing.
            if (a > d.Count)
                return 0;

            decimal s = 0;
            for (long i = a; i <= d.Count; i++)
            {
                // Each coefficient from index a onward is multiplied by every way of finishing the
                // subset with later indices, so each subset is counted once, in ascending index
                // order.
                s = s + d[i] * Sum(i + 1, c - 1, d);
            }
            return s;
        }
    }
}
