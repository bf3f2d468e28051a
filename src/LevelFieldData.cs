using System;
using System.Collections.Generic;
using LevelLoading;
using UnityEngine;

/// <summary>
/// A level as the field is built from it: the layers of the 8x8 field (I the column, J the row
/// from the top), the fish colour chances, the creatures, the goals and the terms.
/// Load reads it from Resources/Levels/&lt;season&gt;/&lt;type&gt;_&lt;level&gt;.json (type: normal, jar, time,
/// bonus; season and level from 0; the special season's levels under its key):
/// <code>
/// {
///   "columns": 8, "rows": 8,                        board size; the cells used are the left columns, top rows
///   "moves": 20, "time": 0,                         a level with time (seconds) has no moves
///   "bronze": 3000, "silver": 6000, "gold": 9000,   score of the three seashells
///   "chances": { "red": 1, "green": 1, ... },       weight of each fish colour (missing = 0)
///   "tasks": [ { "type": "red", "count": 20 } ],    goals (TaskType names), in panel order
///   "max_turtles": 0,                               turtles kept on the field
///   "field": [ "........", ... ],                   main layer, a row a string, a cell a letter:
///       . random fish   r g b y p o w fish of that colour   # hole   B boot   O bottle   W wheel
///       A anchor   T turtle   C coral   X actinia   N eel nest   S sheaf   L red lifebuoy   l blue lifebuoy
///       P petard's cell   H seahorse's cells (left empty for the creature placed from its own list)
///   "back": [ "........", ... ],                    jars behind the fish: j jar, J double jar
///   "package" / "star" / "oil" / "seaweed" / "rocks": [ [i, j], ... ]
///   "conch" / "aquarium" / "echinus" / "crab" / "eel" / "octopus" / "seahorse": [ [i, j, value], ... ]
///       (conch/aquarium level, echinus moves, crab lives, eel level 1 or 2 (royal), octopus lives
///        on the 2x2 block from i, j, seahorse hits on the 2x2 block from i, j)
///   "petards": [ { "i": 0, "j": 0, "color": "red", "counter": 5 } ],
///   "eel_nests": [ { "i": 0, "j": 0, "eel_hole": true, "electric_chance": 30, "royal_chance": 10, "period": 3 } ],
///   "bomb_toss": [ { "i": 0, "j": 0, "max_bombs": 2, "period": 3,
///                    "factor": { "red": { "count": 5, "factor": 1 }, ... } } ],
///   "column_settings": [ { "col": 0, "lock_turtle": true } ]
/// }
/// </code>
/// </summary>
public class LevelFieldData : LevelTarget
{
    /// <summary>
    /// A column rule of a level.
    /// </summary>
    public class ColumnSetting
    {
        public int col;
        public bool lockTurtle;
    }

    private const int SIZE = Constants.FIELD_SIZE;

    /// <summary>
    /// Fish colours in the order of Chances (FieldGenerator.GetItemTypeFromIndex).
    /// </summary>
    private static readonly string[] CHANCE_COLORS = { "red", "green", "blue", "yellow", "purple", "orange", "white" };

    public int Columns = SIZE;
    public int Rows = SIZE;
    public int MaxTurtles;
    public float[] Chances = new float[CHANCE_COLORS.Length];

    public ItemType[,] MainField = new ItemType[SIZE, SIZE];
    public ItemType[,] BackField = new ItemType[SIZE, SIZE];
    public bool[,] Package = new bool[SIZE, SIZE];
    public bool[,] Star = new bool[SIZE, SIZE];
    public bool[,] Oil = new bool[SIZE, SIZE];
    public bool[,] Seaweed = new bool[SIZE, SIZE];
    public bool[,] Rocks = new bool[SIZE, SIZE];
    public int[,] Conch = new int[SIZE, SIZE];
    public int[,] Aquarium = new int[SIZE, SIZE];
    public int[,] Echinus = new int[SIZE, SIZE];
    public int[,] Crab = new int[SIZE, SIZE];
    public int[,] Eel = new int[SIZE, SIZE];
    public int[,] OctopusHP = new int[SIZE, SIZE];
    public int[,] SeahorseCounter = new int[SIZE, SIZE];
    public PetardCell[,] Petard = new PetardCell[SIZE, SIZE];
    public FieldEelNestData[,] EelNest = new FieldEelNestData[SIZE, SIZE];
    public BombTossGenerator[] BombTossGenerators = new BombTossGenerator[0];
    public ColumnSetting[] ColumnSettings;

    /// <summary>
    /// The level's file name under Resources.
    /// </summary>
    public static string GetPath(string season, int level, LevelType type)
    {
        return "Levels/" + season + "/" + type.ToString().ToLowerInvariant() + "_" + level;
    }

    public static bool Exists(int season, int level, LevelType type)
    {
        return Resources.Load(GetPath(season.ToString(), level, type), typeof(TextAsset)) != null;
    }

    /// <summary>
    /// Reads a level; null when the level has no file.
    /// </summary>
    public static LevelFieldData Load(string season, int level, LevelType type)
    {
        TextAsset file = Resources.Load(GetPath(season, level, type), typeof(TextAsset)) as TextAsset;
        if (file == null)
        {
            Debug.LogError("no level " + GetPath(season, level, type));
            return null;
        }
        LevelFieldData data = new LevelFieldData();
        data.ReadFromJson(new JsonObject.JSON(file.text));
        return data;
    }

    public void ReadFromJson(JsonObject.JSON json)
    {
        Columns = json["columns"] == null ? SIZE : json.ToInt("columns");
        Rows = json["rows"] == null ? SIZE : json.ToInt("rows");
        MaxTurtles = json.ToInt("max_turtles");

        Task = new TaskData();
        Task.Terms.Moves = json.ToInt("moves");
        Task.Terms.Time = json.ToInt("time");
        Task.Terms.Bronze = json.ToInt("bronze");
        Task.Terms.Silver = json.ToInt("silver");
        Task.Terms.Gold = json.ToInt("gold");
        foreach (JsonObject.JSON task in json.ToArray<JsonObject.JSON>("tasks"))
        {
            Task.Tasks[(TaskType)Enum.Parse(typeof(TaskType), task.ToString("type"))] = task.ToInt("count");
        }

        JsonObject.JSON chances = json.ToJSON("chances");
        for (int i = 0; i < CHANCE_COLORS.Length; i++)
        {
            Chances[i] = chances.ToFloat(CHANCE_COLORS[i]);
        }

        string[] field = json.ToArray<string>("field");
        string[] back = json.ToArray<string>("back");
        for (int j = 0; j < SIZE; j++)
        {
            for (int i = 0; i < SIZE; i++)
            {
                MainField[i, j] = j < field.Length && i < field[j].Length ? GetMainType(field[j][i]) : ItemType.RandomFish;
                BackField[i, j] = j < back.Length && i < back[j].Length ? GetBackType(back[j][i]) : ItemType.None;
            }
        }

        ReadCells(json, "package", Package);
        ReadCells(json, "star", Star);
        ReadCells(json, "oil", Oil);
        ReadCells(json, "seaweed", Seaweed);
        ReadCells(json, "rocks", Rocks);
        ReadValues(json, "conch", Conch);
        ReadValues(json, "aquarium", Aquarium);
        ReadValues(json, "echinus", Echinus);
        ReadValues(json, "crab", Crab);
        ReadValues(json, "eel", Eel);
        ReadValues(json, "octopus", OctopusHP);
        ReadValues(json, "seahorse", SeahorseCounter);

        foreach (JsonObject.JSON petard in json.ToArray<JsonObject.JSON>("petards"))
        {
            PetardCell cell = new PetardCell();
            string color = petard.ToString("color");
            cell.kind = (PetardColor)Enum.Parse(typeof(PetardColor), color, true);
            cell.counter = petard.ToInt("counter");
            Petard[petard.ToInt("i"), petard.ToInt("j")] = cell;
        }

        foreach (JsonObject.JSON nest in json.ToArray<JsonObject.JSON>("eel_nests"))
        {
            EelHole hole = new EelHole();
            hole.ReadFromJson(nest);
            if (hole.eel_hole)
            {
                FieldEelNestData nestData = new FieldEelNestData();
                nestData.Chance = hole.electric_chance;
                nestData.RoyalChance = hole.royal_chance;
                nestData.Period = hole.period;
                EelNest[nest.ToInt("i"), nest.ToInt("j")] = nestData;
            }
        }

        List<BombTossGenerator> generators = new List<BombTossGenerator>();
        foreach (JsonObject.JSON toss in json.ToArray<JsonObject.JSON>("bomb_toss"))
        {
            BombTossGenerator generator = new BombTossGenerator();
            generator.I = toss.ToInt("i");
            generator.J = toss.ToInt("j");
            generator.MaxBombs = toss.ToInt("max_bombs");
            generator.Period = toss.ToInt("period");
            generator.Factor.ReadFromJson(toss.ToJSON("factor"));
            generators.Add(generator);
        }
        BombTossGenerators = generators.ToArray();

        JsonObject.JSON[] columns = json.ToArray<JsonObject.JSON>("column_settings");
        if (columns.Length > 0)
        {
            ColumnSettings = new ColumnSetting[columns.Length];
            for (int i = 0; i < columns.Length; i++)
            {
                ColumnSettings[i] = new ColumnSetting { col = columns[i].ToInt("col"), lockTurtle = columns[i].ToBoolean("lock_turtle") };
            }
        }
    }

    private static ItemType GetMainType(char cell)
    {
        switch (cell)
        {
            case 'r': return ItemType.FishRed;
            case 'g': return ItemType.FishGreen;
            case 'b': return ItemType.FishBlue;
            case 'y': return ItemType.FishYellow;
            case 'p': return ItemType.FishPurple;
            case 'o': return ItemType.FishOrange;
            case 'w': return ItemType.FishWhite;
            case '#': return ItemType.Hole;
            case 'B': return ItemType.Boot;
            case 'O': return ItemType.Bottle;
            case 'W': return ItemType.Wheel;
            case 'A': return ItemType.Anchor;
            case 'T': return ItemType.Turtle;
            case 'C': return ItemType.Coral;
            case 'X': return ItemType.Actinia;
            case 'N': return ItemType.EelNest;
            case 'S': return ItemType.Sheaf;
            case 'L': return ItemType.LifebuoyRed;
            case 'l': return ItemType.LifebuoyBlue;
            case 'P': return ItemType.Petard;
            case 'H': return ItemType.Seahorse;
            default: return ItemType.RandomFish;
        }
    }

    private static ItemType GetBackType(char cell)
    {
        switch (cell)
        {
            case 'j': return ItemType.Jar;
            case 'J': return ItemType.Jar2;
            default: return ItemType.None;
        }
    }

    private static void ReadCells(JsonObject.JSON json, string key, bool[,] layer)
    {
        foreach (object cell in json.ToArray<object>(key))
        {
            List<object> values = (List<object>)cell;
            layer[Convert.ToInt32(values[0]), Convert.ToInt32(values[1])] = true;
        }
    }

    private static void ReadValues(JsonObject.JSON json, string key, int[,] layer)
    {
        foreach (object cell in json.ToArray<object>(key))
        {
            List<object> values = (List<object>)cell;
            layer[Convert.ToInt32(values[0]), Convert.ToInt32(values[1])] = Convert.ToInt32(values[2]);
        }
    }
}
