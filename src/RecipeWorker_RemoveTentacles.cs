/*
 * Applies the tentacle removal surgery to a pawn. It refuses with a message if the pawn already
 * carries the torn-off hediff or has no tentacles hediff; otherwise it removes the tentacles, adds
 * the torn-off hediff, a five-day mood memory and a stack of material beside the pawn, posts a
 * success message and finally runs the base recipe logic. Each missing def is checked separately,
 * so one absent def skips only its own step.
 */
using System.Collections.Generic;
using Verse;
using RimWorld;

namespace TearOffTentacles
{
    public class RecipeWorker_RemoveTentacles : RecipeWorker
    {
        public override void ApplyOnPawn(Pawn pawn, BodyPartRecord part, Pawn billDoer, List<Thing> ingredients, Bill bill)
        {
            // 1. 安全確認
            if (pawn?.health?.hediffSet == null) return;

            // 2. 切断済みチェック
            HediffDef tornOffHediff = DefDatabase<HediffDef>.GetNamed("Cinder_UncontrollableTentacles_TornOff", false);
            // If the torn-off def is missing, this check is skipped and the surgery continues.
            if (tornOffHediff != null && pawn.health.hediffSet.HasHediff(tornOffHediff))
            {
                Messages.Message("TOT_TentaclesAlreadyRemoved".Translate(pawn.LabelShort), pawn, MessageTypeDefOf.RejectInput);
                return;
            }

            // 3. 触手の取得
            HediffDef tentaclesHediff = DefDatabase<HediffDef>.GetNamed("Cinder_UncontrollableTentacles", false);
            // Without the tentacles def there is nothing to test against, so the surgery stops
            // before changing anything.
            if (tentaclesHediff == null) { Log.Error("Cinder_UncontrollableTentacles Def not found!"); return; }

            Hediff currentTentacles = pawn.health.hediffSet.GetFirstHediffOfDef(tentaclesHediff);
            if (currentTentacles == null)
            {
                Messages.Message("TOT_NoTentaclesToRemove".Translate(pawn.LabelShort), pawn, MessageTypeDefOf.RejectInput);
                return;
            }
            pawn.health.RemoveHediff(currentTentacles);

            // 4. 「切断済み」を付与
            if (tornOffHediff != null && !pawn.health.hediffSet.HasHediff(tornOffHediff))
            {
                // Passing no body part attaches the hediff to the whole body.
                Hediff newTornOff = HediffMaker.MakeHediff(tornOffHediff, pawn);
                // 3つの引数(hediff, part, dinfo)を渡して正確に呼び出す
                pawn.health.AddHediff(newTornOff, null, null);
            }
            
            //5. 快適さ低下のデバフ(思考)
            ThoughtDef plucked = DefDatabase<ThoughtDef>.GetNamed("Cinder_PluckedTentacles", false);
            // The memory's length is forced to 300,000 ticks, five days at 60,000 per day,
            // whatever the def says.
            if (plucked != null)
            {
                // 種(anchor)を使わず、直接 Thought_Memory を作成して強制付与
                Thought_Memory thought = (Thought_Memory)RimWorld.ThoughtMaker.MakeThought(plucked);
                
                // 作成した思考インスタンスの継続時間を 300,000 Tick（5日）に上書き
                thought.durationTicksOverride = 300000;

                // メモリーに登録
                pawn?.needs?.mood?.thoughts?.memories?.TryGainMemory(thought);
            }
            else
            {
                // A missing thought def only logs; the material drop and message still happen.
                Log.Error("Cinder_PluckedTentacles thoughtDef not found!");
                // 登録エラーがコンソールに出た場合はDefNameを確認してください
            }

            
            // 6. 「コア素材」75個を地面に落とす
            ThingDef polymerDef = DefDatabase<ThingDef>.GetNamed("Cinder_AmorphousPolymer", false);
            if (polymerDef != null)
            {
                // One stack of 75 is built and placed at or near the pawn's cell.
                Thing dropped = ThingMaker.MakeThing(polymerDef);
                dropped.stackCount = 75;
                GenPlace.TryPlaceThing(dropped, pawn.Position, pawn.Map, ThingPlaceMode.Near);
            }
            else
            {
                // Like the thought, a missing material def logs and lets the remaining steps run.
                Log.Error("Cinder_AmorphousPolymer Def not found!");
            }

            // 7. 通知
            Messages.Message("TOT_TentaclesRemovedSuccess".Translate(pawn.LabelShort), pawn, MessageTypeDefOf.PositiveEvent);

            
            // 8. 最後に親クラスのApplyを呼ぶ
          base.ApplyOnPawn(pawn, part, billDoer, ingredients, bill);

        }
    }
}
