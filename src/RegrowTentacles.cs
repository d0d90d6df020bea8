/*
 * Counts down a timer on each tick while the pawn is alive and, when it reaches zero, removes its
 * own parent hediff and adds the tentacles hediff back if the pawn lacks it, notifying the player
 * for their own colonists. The properties class supplies the starting tick count from XML and
 * binds this component to it. Both the timer and the done flag are saved, so a reload resumes the
 * countdown instead of restarting it.
 */
using Verse;
using RimWorld;

namespace TearOffTentacles
{
    // 生やす処理（HediffComp）
    public class HediffComp_RegrowTentacles : HediffComp
    {
        /// <summary>
        /// Filled from Props only when the hediff is first made; on load the saved value replaces
        /// it.
        /// </summary>
        private int ticksToRegrow = 0;

        /// <summary>
        /// Once true, a later zero timer can never trigger a second regrow.
        /// </summary>
        private bool regrowQueued = false; // 予約済みか

        public HediffCompProperties_RegrowTentacles Props => (HediffCompProperties_RegrowTentacles)props;

        public override void CompPostMake()
        {
            base.CompPostMake();
            // A regrowAfterTicks of zero or less means the countdown never starts, so the hediff
            // stays until removed some other way.
            ticksToRegrow = Props.regrowAfterTicks;
        }

        public override void CompExposeData()
        {
            base.CompExposeData();
            Scribe_Values.Look(ref ticksToRegrow, "ticksToRegrow", 0);
            Scribe_Values.Look(ref regrowQueued, "regrowQueued", false);
        }

        public override void CompPostTick(ref float severityAdjustment)
        {
            base.CompPostTick(ref severityAdjustment);

            // The countdown pauses while the pawn is dead rather than continuing.
            if (parent.pawn == null || parent.pawn.Dead) return;

            // タイマーを減らす
            if (ticksToRegrow > 0)
            {
                // With the default 1000, the timer hits zero on the 1000th living tick and the
                // regrow runs on that same tick.
                ticksToRegrow--;

                // タイマーが尽きた、かつ「未処理」の場合のみ実行
                if (ticksToRegrow <= 0 && !regrowQueued)
                {
                    RegrowTentacles();
                }
            }
        }

        private void RegrowTentacles()
        {


            // 【重要】先にフラグを立てて、無限ループを物理的に阻止する
            regrowQueued = true;


            // 1. 「切断済み」を削除
            Pawn pawn = parent.pawn;
            // Removing the parent ends this component's ticking, so the flag above is the guard
            // for the current call only.
            pawn.health.RemoveHediff(parent);

            // 2. 「正常な触手」を復活
            HediffDef tentaclesDef = DefDatabase<HediffDef>.GetNamed("Cinder_UncontrollableTentacles", false);
            // Skipping when the tentacles are already present avoids stacking a duplicate hediff.
            if (tentaclesDef != null && !pawn.health.hediffSet.HasHediff(tentaclesDef))
            {
                Hediff newTentacles = HediffMaker.MakeHediff(tentaclesDef, pawn);
                pawn.health.AddHediff(newTentacles);

                // プレイヤーなら通知
                if (pawn.Faction == Faction.OfPlayer)
                {
                    Messages.Message("TOT_TentaclesRegrown".Translate(pawn.LabelShort), pawn, MessageTypeDefOf.PositiveEvent);
                }
            }



        }
    }

    // 設定クラス（XML用）
    public class HediffCompProperties_RegrowTentacles : HediffCompProperties
    {
        // 再生が完了するまでのTick数（1日 = 60,000, 6時間 = 15,000）
        public int regrowAfterTicks = 1000;

        public HediffCompProperties_RegrowTentacles()
        {
            // Lets the XML name only the properties class and still get this component attached.
            this.compClass = typeof(HediffComp_RegrowTentacles);
        }
    }
}
