/*
 * Checks the mod's tear-off surgery and the regrowth of the torn-off hediff against defs and
 * assemblies loaded from the mod folder. xUnit makes a new instance for each test, so each test
 * gets a fresh pawn Ann at (3, 0, 4) and its own captured console output, read back trimmed
 * through Said. The constructor reloads the mod every time, replacing each def in the shared
 * static dictionary, which undoes the removals and edits made by earlier tests.
 */
using System;
using RimWorld;
using Verse;
using Xunit;

public class TentacleTests
{
    const string Tentacles = "Cinder_UncontrollableTentacles", TornOff = Tentacles + "_TornOff", Success = "[PositiveEvent] Ann's tentacles were torn off.";
    readonly System.IO.StringWriter output = new();
    readonly Pawn pawn = new() { LabelShort = "Ann", Faction = Faction.OfPlayer, Map = new(), Position = new(3, 0, 4) };

    public TentacleTests()
    {
        ModLoader.Load(AppContext.BaseDirectory + "../../../..");
        Console.SetOut(output);
    }

    /// <summary>
    /// Dynamic because the props type comes from the mod's assembly; regrowAfterTicks is read from
    /// the torn-off def's first comp, as Program does.
    /// </summary>
    static dynamic RegrowProps => DefDatabase<HediffDef>.GetNamed(TornOff).comps[0];
    void Give(string hediff) => pawn.health.AddHediff(HediffMaker.MakeHediff(DefDatabase<HediffDef>.GetNamed(hediff), pawn));
    bool Has(string hediff) => pawn.health.hediffSet.HasHediff(DefDatabase<HediffDef>.GetNamed(hediff));
    string Said => output.ToString().Trim();
    void Operate() => DefDatabase<RecipeDef>.GetNamed("Cinder_TearOffTentacles").Worker.ApplyOnPawn(pawn, null, null, new(), null);
    /// <summary>
    /// The stub's HealthTick ticks dead pawns too, so the theory's dead ticks reach the hediff.
    /// </summary>
    void Tick(int ticks) { for (int i = 0; i < ticks; i++) pawn.health.HealthTick(); }
    (int, int, int) Counts => (pawn.health.hediffSet.hediffs.Count, pawn.needs.mood.thoughts.memories.Memories.Count, pawn.Map.things.Count);

    [Fact]
    public void SurgeryTearsOffTentacles()
    {
        Give(Tentacles);
        Operate();
        Assert.Equal((false, true), (Has(Tentacles), Has(TornOff)));
        Thought_Memory memory = Assert.Single(pawn.needs.mood.thoughts.memories.Memories);
        Assert.Equal(("Cinder_PluckedTentacles", 300000), (memory.def.defName, memory.durationTicksOverride));
        Thing polymer = Assert.Single(pawn.Map.things);
        Assert.Equal(("Cinder_AmorphousPolymer", 75, pawn.Position), (polymer.def.defName, polymer.stackCount, polymer.Position));
        Assert.Equal(Success, Said);
    }

    [Theory]
    [InlineData(false, 0, false, false)]
    [InlineData(true, 500, false, false)]
    [InlineData(false, 0, true, false)]
    [InlineData(false, 0, false, true)]
    public void TentaclesRegrowOnceAfterTheLivingTicksFromTheDefs(bool saveAndLoad, int deadTicks, bool otherFaction, bool tentacles)
    {
        if (otherFaction) pawn.Faction = new();
        if (tentacles) Give(Tentacles);
        Give(TornOff);
        Tick(100);
        if (saveAndLoad) Scribe.SaveAndLoadHediffs(pawn);
        pawn.Dead = true;
        Tick(deadTicks);
        pawn.Dead = false;
        // Living ticks so far come to 100 plus this run, regrowAfterTicks - 1 in all, one short;
        // if dead ticks counted, the hediff would already be gone and the next assert would fail.
        Tick(RegrowProps.regrowAfterTicks - 101);
        Assert.True(Has(TornOff));
        Tick(1);
        Assert.Equal(Tentacles, Assert.Single(pawn.health.hediffSet.hediffs).def.defName);
        // Only a player pawn that lacked tentacles gets the message; in the tentacles case the
        // pawn still ends with a single tentacles hediff.
        Assert.Equal(otherFaction || tentacles ? "" : "[PositiveEvent] Ann's tentacles have grown back.", Said);
    }

    [Theory]
    [InlineData(true, true, false, "[RejectInput] Ann's")]
    [InlineData(false, false, false, "[RejectInput] Ann has")]
    [InlineData(true, false, true, "[Error] Cinder_UncontrollableTentacles Def not found!")]
    public void SurgeryStopsWithoutChangingAnything(bool tentacles, bool tornOff, bool tentaclesDefMissing, string said)
    {
        if (tentacles) Give(Tentacles);
        if (tornOff) Give(TornOff);
        var before = Counts;
        // Removed after Give, so the pawn has the hediff while the surgery cannot look up its def.
        if (tentaclesDefMissing) ModLoader.Defs.Remove((typeof(HediffDef), Tentacles));
        Operate();
        Assert.StartsWith(said, Said);
        // Counts covers hediffs, memories and map things, so nothing may be added or removed.
        Assert.Equal(before, Counts);
    }

    [Theory]
    [InlineData(typeof(ThoughtDef), "Cinder_PluckedTentacles", "thoughtDef not found!", 0, 1)]
    [InlineData(typeof(ThingDef), "Cinder_AmorphousPolymer", "Def not found!", 1, 0)]
    public void MissingThoughtOrMaterialSkipsOnlyItsStep(Type type, string defName, string error, int memories, int things)
    {
        Give(Tentacles);
        ModLoader.Defs.Remove((type, defName));
        Operate();
        Assert.Equal($"[Error] {defName} {error}\n{Success}", Said);
        Assert.Equal((1, memories, things), Counts);
    }

    [Fact]
    public void ZeroRegrowTicksNeverRegrows()
    {
        // Edits the shared def object, so hediffs made after this read 0; the next constructor's
        // reload restores it.
        RegrowProps.regrowAfterTicks = 0;
        Give(TornOff);
        Tick(60000);
        Assert.True(Has(TornOff));
    }
}
