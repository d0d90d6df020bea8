/*
 * Loads the mod, gives one player pawn per distinct command-line name the tentacles hediff, and
 * runs the tear-off surgery once per argument, so a repeated name is operated on twice. It then
 * prints the placed things and the pawns' memories, ticks every pawn for the torn-off def's regrow
 * time and prints the hediffs left.
 */
using System;
using System.Linq;
using RimWorld;
using Verse;

ModLoader.Load(AppContext.BaseDirectory + "../../../..");
var map = new Map();
var pawns = args.Distinct().Select((name, i) => new Pawn { LabelShort = name, Faction = Faction.OfPlayer, Map = map, Position = new(i, 0, 0) }).ToList();
pawns.ForEach(p => p.health.AddHediff(HediffMaker.MakeHediff(DefDatabase<HediffDef>.GetNamed("Cinder_UncontrollableTentacles"), p)));
foreach (string name in args)
    DefDatabase<RecipeDef>.GetNamed("Cinder_TearOffTentacles").Worker.ApplyOnPawn(pawns.First(p => p.LabelShort == name), null, null, new(), null);

map.things.ForEach(t => Console.WriteLine($"On the map: {t.stackCount} {t.def.label} at {t.Position}"));
pawns.ForEach(p => Console.WriteLine($"{p.LabelShort} remembers: " + string.Join(", ", p.needs.mood.thoughts.memories.Memories.Select(m => $"{m.def.defName} ({m.durationTicksOverride} ticks)"))));

int ticks = ((dynamic)DefDatabase<HediffDef>.GetNamed("Cinder_UncontrollableTentacles_TornOff").comps[0]).regrowAfterTicks;
for (int tick = 1; tick <= ticks; tick++)
    pawns.ForEach(p => { if (tick == ticks / 2) Scribe.SaveAndLoadHediffs(p); p.health.HealthTick(); });
pawns.ForEach(p => Console.WriteLine($"{p.LabelShort} after {ticks} ticks, saved and loaded halfway: " + string.Join(", ", p.health.hediffSet.hediffs.Select(h => h.def.defName))));
