// Stand-in of the game's Verse types and mod loading, not the game.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Xml;
using RimWorld;

namespace Verse;

public class Def { public string defName, label; }
public class HediffDef : Def { public Type hediffClass = typeof(Hediff); public List<HediffCompProperties> comps = new(); }
public class ThingDef : Def { }
public class MessageTypeDef : Def { }
/// <summary>
/// Builds a new worker on every access, while Verse caches one per recipe and sets its recipe
/// field.
/// </summary>
public class RecipeDef : Def { public Type workerClass; public RecipeWorker Worker => (RecipeWorker)Activator.CreateInstance(workerClass); }

public static class DefDatabase<T> where T : Def
{
    /// <summary>
    /// errorOnFail is ignored and a missing def just gives null, while Verse also logs an error
    /// when errorOnFail is true.
    /// </summary>
    public static T GetNamed(string defName, bool errorOnFail = true) => ModLoader.Defs.TryGetValue((typeof(T), defName), out Def def) ? (T)def : null;
}

public static class ModLoader
{
    public static readonly Dictionary<(Type, string), Def> Defs = new();
    public static readonly Dictionary<string, string> Keyed = new();

    public static void Load(string folder)
    {
        foreach (string dll in Directory.GetFiles(folder + "/Assemblies", "*.dll")) Assembly.LoadFrom(dll);
        foreach (XmlElement e in Elements(folder + "/Defs"))
        {
            var def = (Def)Read(e, TypeNamed(e.Name));
            Defs[(def.GetType(), def.defName)] = def;
        }
        foreach (XmlElement e in Elements(folder + "/Languages/English/Keyed")) Keyed[e.Name] = e.InnerText;
    }

    static IEnumerable<XmlElement> Elements(string dir) => Directory.GetFiles(dir, "*.xml", SearchOption.AllDirectories)
        .SelectMany(file => { var doc = new XmlDocument(); doc.Load(file); return doc.DocumentElement.ChildNodes.OfType<XmlElement>(); });

    static Type TypeNamed(string name) => AppDomain.CurrentDomain.GetAssemblies()
        .SelectMany(a => new[] { name, "Verse." + name, "RimWorld." + name }.Select(a.GetType)).First(t => t != null);

    static object Read(XmlElement e, Type type)
    {
        if (type == typeof(Type)) return TypeNamed(e.InnerText);
        if (type == typeof(string) || type.IsPrimitive) return Convert.ChangeType(e.InnerText, type);
        if (e.HasAttribute("Class")) type = TypeNamed(e.GetAttribute("Class"));
        object obj = Activator.CreateInstance(type);
        foreach (XmlElement child in e.ChildNodes.OfType<XmlElement>())
        {
            if (obj is IList list) list.Add(Read(child, type.GetGenericArguments()[0]));
            else if (type.GetField(child.Name) is FieldInfo field) field.SetValue(obj, Read(child, field.FieldType));
        }
        return obj;
    }
}

public static class Translator
{
    public static string Translate(this string key, params object[] args) => string.Format(ModLoader.Keyed.TryGetValue(key, out var text) ? text : key, args);
}

public static class Messages { public static void Message(string text, Thing lookTarget, MessageTypeDef type) => Console.WriteLine($"[{type.defName}] {text}"); }
public static class Log { public static void Error(string text) => Console.WriteLine("[Error] " + text); }

public class RecipeWorker { public virtual void ApplyOnPawn(Pawn pawn, BodyPartRecord part, Pawn billDoer, List<Thing> ingredients, Bill bill) { } }
public class BodyPartRecord { }
public class Bill { }
public struct DamageInfo { }
public record struct IntVec3(int x, int y, int z);
public class Map { public List<Thing> things = new(); }
public class Thing { public ThingDef def; public int stackCount = 1; public IntVec3 Position; public Map Map; }
public static class ThingMaker { public static Thing MakeThing(ThingDef def) => new() { def = def }; }
public enum ThingPlaceMode { Near }

public static class GenPlace
{
    /// <summary>
    /// Always puts the thing on exactly the given cell and succeeds, while Verse searches nearby
    /// cells, can merge stacks and can fail.
    /// </summary>
    public static bool TryPlaceThing(Thing thing, IntVec3 cell, Map map, ThingPlaceMode mode) { (thing.Position, thing.Map) = (cell, map); map.things.Add(thing); return true; }
}

public class Pawn : Thing { public string LabelShort; public Faction Faction; public bool Dead; public Pawn_HealthTracker health = new(); public Pawn_NeedsTracker needs = new(); }

public class Pawn_HealthTracker
{
    public HediffSet hediffSet = new();
    public void AddHediff(Hediff hediff, BodyPartRecord part = null, DamageInfo? dinfo = null) => hediffSet.hediffs.Add(hediff);
    public void RemoveHediff(Hediff hediff) => hediffSet.hediffs.Remove(hediff);
    public void HealthTick() { foreach (Hediff hediff in hediffSet.hediffs.ToList()) if (hediffSet.hediffs.Contains(hediff)) hediff.Tick(); }
}

public class HediffSet
{
    public List<Hediff> hediffs = new();
    public bool HasHediff(HediffDef def) => GetFirstHediffOfDef(def) != null;
    public Hediff GetFirstHediffOfDef(HediffDef def) => hediffs.FirstOrDefault(h => h.def == def);
}

public class Hediff { public HediffDef def; public Pawn pawn; public virtual void Tick() { } public virtual void ExposeData() { } }

public class HediffWithComps : Hediff
{
    public List<HediffComp> comps = new();
    /// <summary>
    /// The summed severityAdjustment is dropped here, while Verse adds it to the hediff's severity.
    /// </summary>
    public override void Tick() { float severityAdjustment = 0; foreach (HediffComp comp in comps) comp.CompPostTick(ref severityAdjustment); }
    public override void ExposeData() => comps.ForEach(comp => comp.CompExposeData());
}

public class HediffComp
{
    public HediffWithComps parent; public HediffCompProperties props;
    public virtual void CompPostMake() { }
    public virtual void CompExposeData() { }
    public virtual void CompPostTick(ref float severityAdjustment) { }
}

public class HediffCompProperties { public Type compClass; }

public static class HediffMaker
{
    public static Hediff MakeHediff(HediffDef def, Pawn pawn)
    {
        var hediff = (Hediff)Activator.CreateInstance(def.hediffClass);
        (hediff.def, hediff.pawn) = (def, pawn);
        foreach (HediffCompProperties props in hediff is HediffWithComps ? def.comps : new())
        {
            var comp = (HediffComp)Activator.CreateInstance(props.compClass);
            (comp.parent, comp.props) = ((HediffWithComps)hediff, props);
            comp.parent.comps.Add(comp);
            comp.CompPostMake();
        }
        return hediff;
    }
}

public static class Scribe
{
    public static Dictionary<string, string> values;
    public static bool loading;

    public static void SaveAndLoadHediffs(Pawn pawn)
    {
        List<Hediff> hediffs = pawn.health.hediffSet.hediffs;
        for (int i = 0; i < hediffs.Count; i++)
        {
            (values, loading) = (new(), false);
            hediffs[i].ExposeData();
            (hediffs[i], loading) = (HediffMaker.MakeHediff(hediffs[i].def, pawn), true);
            hediffs[i].ExposeData();
        }
    }
}

public static class Scribe_Values
{
    public static void Look<T>(ref T value, string label, T defaultValue = default)
    {
        // Saves every value, while Verse skips one equal to defaultValue, so loading it falls back
        // to the default.
        if (!Scribe.loading) Scribe.values[label] = Convert.ToString(value);
        else value = Scribe.values.TryGetValue(label, out string text) ? (T)Convert.ChangeType(text, typeof(T)) : defaultValue;
    }
}
