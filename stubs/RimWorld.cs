// Stand-in of the game's RimWorld types, not the game.
using System.Collections.Generic;
using Verse;

namespace RimWorld;

public class ThoughtDef : Def { }
public class Faction { public static readonly Faction OfPlayer = new(); }
public class Thought_Memory { public ThoughtDef def; public int durationTicksOverride = -1; }
public static class ThoughtMaker { public static Thought_Memory MakeThought(ThoughtDef def) => new() { def = def }; }

public static class MessageTypeDefOf
{
    public static readonly MessageTypeDef RejectInput = new() { defName = "RejectInput" }, PositiveEvent = new() { defName = "PositiveEvent" };
}

public class Pawn_NeedsTracker { public Need_Mood mood = new(); }
public class Need_Mood { public ThoughtHandler thoughts = new(); }
public class ThoughtHandler { public MemoryThoughtHandler memories = new(); }

public class MemoryThoughtHandler
{
    public List<Thought_Memory> Memories = new();
    /// <summary>
    /// Only appends, while RimWorld may merge the thought into an existing memory or refuse it.
    /// </summary>
    public void TryGainMemory(Thought_Memory thought) => Memories.Add(thought);
}
