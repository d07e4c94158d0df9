/*
 * Upgrades a level save from the 1.3 layout to 1.4. Every stored position is shifted from its
 * location's 1.3 bounds to that location's current bounds. This covers camera locations, nodes and
 * weather objects. Resource-zone tile rows, stored as runs, are expanded into single converted
 * tiles. The mountains location gets its starting storage and a fixed set of construction nodes.
 * Both ConvertPosition overloads read location bounds from DataManager.DataStorage, so that data
 * must be loaded before Migrate runs, and the version is stamped as 1.4.0 at the end.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Cinemachine;
using CALLENEX.Data;
using Sirenix.Serialization;
using UnityEngine;

public class MigrationSaveFile130to140 : IMigratable {
    public void Migrate<T>(ref T data) {
        // Only LevelSaveSchema is handled; for any other T the data is returned untouched.
        if(typeof(T) != typeof(LevelSaveSchema)) {
            return;
        }
        
        // Casting through object is needed because a generic T cannot be cast straight to a
        // concrete class.
        var d = (LevelSaveSchema)(object)data;
        
        foreach (var (_, camData) in d.Missions.CameraLocationData) {
            camData.Position = ConvertPosition(camData.Position);
        }
        
        
        foreach (var nodeSaveData in d.Nodes) {
            nodeSaveData.Position = ConvertPosition(nodeSaveData.Position);
        }

        // Each of the four weather positions is converted on its own. A start and a target that
        // lie in different old bounds therefore get different locations' offsets.
        foreach (var activeWeatherObject in d.Weather.ActiveObjects) {
            activeWeatherObject.StartPosition = ConvertPosition(activeWeatherObject.StartPosition);
            activeWeatherObject.TargetPosition = ConvertPosition(activeWeatherObject.TargetPosition);
            activeWeatherObject.CurrentTargetPosition = ConvertPosition(activeWeatherObject.CurrentTargetPosition);
            activeWeatherObject.CurrentPosition = ConvertPosition(activeWeatherObject.CurrentPosition);
        }


        // A foreach variable cannot be passed by ref, so a local copy goes to the helper, which
        // appends the zone's expanded, converted tiles to its Tiles list.
        foreach (var resourceZone in d.RenovationResourceZones) {
            var oldResourceZone = resourceZone;
            ConvertTilesSequence(ref oldResourceZone);
        }

        // Storage entries are added only when the key is missing, so amounts already present for
        // these locations are kept.
        if (!d.GlobalStuffStorage.ContainsKey("location.mountains")) {
            d.GlobalStuffStorage.Add("location.mountains", new Dictionary<string, int> {
                { "stuff.oakplank", 6 },
                { "stuff.stone", 10 },     
                { "stuff.train", 2 }     
            }); 
        }
        
        if (!d.GlobalStuffStorage.ContainsKey("location.mountains.mission.01")) {
            d.GlobalStuffStorage.Add("location.mountains.mission.01", new Dictionary<string, int> {
                { "stuff.oakplank", 6 },
                { "stuff.stone", 10 },     
                { "stuff.train", 2 }    
            }); 
        }
        
        // This second mission differs from the others only in starting with 3 trains instead of 2.
        if (!d.GlobalStuffStorage.ContainsKey("location.mountains.mission.02")) {
            d.GlobalStuffStorage.Add("location.mountains.mission.02", new Dictionary<string, int> {
                { "stuff.oakplank", 6 },
                { "stuff.stone", 10 },     
                { "stuff.train", 3 }     
            }); 
        }
        
        // These positions skip ConvertPosition because the nodes are added after the conversion
        // loops and are already in current coordinates. Unlike the storage entries, nodes are
        // appended with no check for existing IDs, so data that already holds them gets second
        // copies. OutcomeMirrorConstruction values name IDs of nodes added here, so changing one
        // ID means changing the node that refers to it.
        d.Nodes.Add(new NodeSaveSchema {
            ID = "Mountains_19d8a996-7f02-4e37-9015-95c0e086990d",
            ConfigID = "construction.master.mountains",
            Position = new Vector2SaveSchema(548, 196)
        });
        d.Nodes.Add(new NodeSaveSchema
        {
            ID = "Out_bcb7184b-4ae9-4482-bf02-f6f16fc241e8",
            ConfigID = "construction.mountains.out",
            Position = new Vector2SaveSchema(1710, 158),
            Construction = new NodeSaveSchema.ConstructionSchema
            {
                OutcomeMirrorConstruction = "Mountains_19d8a996-7f02-4e37-9015-95c0e086990d"
            }
            
        });
        d.Nodes.Add(new NodeSaveSchema {
            ID = "Mission_e3f46931-1425-4531-acf8-ee47e051b376",
            ConfigID = "construction.mountains.mission.01",
            Position = new Vector2SaveSchema(1740, 63)
        });
        d.Nodes.Add(new NodeSaveSchema
        {
            ID = "Out_47d24dfd-0366-45eb-af0c-3ea771de2f69",
            ConfigID = "construction.mountains.mission.01.out",
            Position = new Vector2SaveSchema(1516, 402),
            Construction = new NodeSaveSchema.ConstructionSchema
            {
                OutcomeMirrorConstruction = "Mission_e3f46931-1425-4531-acf8-ee47e051b376"
            }
        });
        // This mission mirrors the In node added right after it, so the reference names a node not
        // yet in the list at this point.
        d.Nodes.Add(new NodeSaveSchema {
            ID = "Mission_d5aa38f6-977a-42f2-a1c2-d16b78adc169",
            ConfigID = "construction.mountains.mission.02",
            Position = new Vector2SaveSchema(1875, 77),
            Construction = new NodeSaveSchema.ConstructionSchema
            {
                OutcomeMirrorConstruction = "In_05b8cd1b-20f6-46ab-a313-fb949e922785"
            }
        });
        d.Nodes.Add(new NodeSaveSchema {
            ID = "In_05b8cd1b-20f6-46ab-a313-fb949e922785",
            ConfigID = "construction.mountains.mission.02.in",
            Position = new Vector2SaveSchema(1743, 440)
        });
        d.Nodes.Add(new NodeSaveSchema
        {
            ID = "Out_34e42e54-d9ab-4152-af35-36e18c315885",
            ConfigID = "construction.mountains.mission.02.out",
            Position = new Vector2SaveSchema(1917, 560),
            Construction = new NodeSaveSchema.ConstructionSchema
            {
                OutcomeMirrorConstruction = "Mission_d5aa38f6-977a-42f2-a1c2-d16b78adc169"
            }
        });
        d.Nodes.Add(new NodeSaveSchema {
            ID = "Storage_bd202839-410d-4c0f-9bc2-a33f0b4c2a70",
            ConfigID = "construction.mountains.storage",
            Position = new Vector2SaveSchema(1700, 138)
        });
        // The three unlock-train triggers share one ConfigID and differ only in ID and position.
        d.Nodes.Add(new NodeSaveSchema
        {
            ID = "Trigger.UnlockTrain_a4e22052-e0b5-471f-b13c-de94870a0fad",
            ConfigID = "construction.mountains.trigger.unlocktrain",
            Position = new Vector2SaveSchema(1410, 360)
        });
        d.Nodes.Add(new NodeSaveSchema
        {
            ID = "Trigger.UnlockTrain_47d8fbc9-b220-4bce-b7b1-c967c38c393d",
            ConfigID = "construction.mountains.trigger.unlocktrain",
            Position = new Vector2SaveSchema(1410, 594)
        });
        d.Nodes.Add(new NodeSaveSchema
        {
            ID = "Trigger.UnlockTrain_89390286-207f-4c7e-9360-5aeb66243f5c",
            ConfigID = "construction.mountains.trigger.unlocktrain",
            Position = new Vector2SaveSchema(1666, 594)
        });
        
        // The version is set last, so the data is marked as 1.4.0 only after every step above has
        // run.
        d.System.Version = "1.4.0";
    }

    /// <summary>
    /// Takes the first location whose 1.3 bounds contain the point, with inclusive minimum and
    /// exclusive maximum edges. It then moves the point by the offset between that location's
    /// current and old minimum corners. For example, old bounds from (0,0) to (100,100) and current
    /// bounds starting at (200,50) turn (10,20) into (210,70). A point outside every old bounds is
    /// returned unchanged.
    /// </summary>
    private Vector2SaveSchema ConvertPosition(Vector2SaveSchema oldPosition) {
        foreach (var data in DataManager.DataStorage.Locations) {
            var oldBounds = data.Bounds130;
            
            if (oldPosition.X >= oldBounds.xMin && oldPosition.X < oldBounds.xMax &&
                oldPosition.Y >= oldBounds.yMin && oldPosition.Y < oldBounds.yMax) {
                
                var x = oldPosition.X + (data.Bounds.min - data.Bounds130.min).x;
                var y = oldPosition.Y + (data.Bounds.min - data.Bounds130.min).y;
                return new Vector2SaveSchema(x, y);
            }
        }
        
        return oldPosition;
    }
    
    /// <summary>
    /// This applies the same shift to tile coordinates. The result is built from x and y only, so z
    /// comes out as 0.
    /// </summary>
    private Vector3Int ConvertPosition(Vector3Int oldPosition) {
        foreach (var data in DataManager.DataStorage.Locations) {
            var oldBounds = data.Bounds130;

            if (oldPosition.x >= oldBounds.xMin && oldPosition.x < oldBounds.xMax &&
                oldPosition.y >= oldBounds.yMin && oldPosition.y < oldBounds.yMax) {
                var x = oldPosition.x + (data.Bounds.min - data.Bounds130.min).x;
                var y = oldPosition.y + (data.Bounds.min - data.Bounds130.min).y;
                return new Vector3Int(x,y);
            }
        }
        
        return oldPosition;
    }
    
    private void ConvertTilesSequence(ref ResourceZoneSaveSchema rz) {
        // A zone with no tile rows is left as it is.
        if (rz.TileSequence.Count <= 0) {
            return;
        }
        // A stored count of 0 is recomputed as the sum of all run widths. GetTilesArray fills one
        // slot per tile, so the array length must equal the total width of all runs.
        var tilesCount = rz.TilesCount;
        if (tilesCount == 0) {
            tilesCount = rz.TileSequence.Sum(i => i.Value.Sum(x => x.W));    
        }
        
        Vector3Int[] tiles = new Vector3Int[tilesCount];

        GetTilesArray(rz.TileSequence, ref tiles);

        foreach (var tile in tiles) {
            var convPos = ConvertPosition(tile);
            
            rz.Tiles.Add(new Vector3IntSaveSchema(convPos.x, convPos.y));
        }
    }
    
    /// <summary>
    /// Expands runs keyed by row y into single tiles, each item covering W cells from column SX.
    /// For example, row 3 with {SX 2, W 3} and row 4 with {SX 0, W 2} give (2,3), (3,3), (4,3),
    /// (0,4), (1,4). Output order follows the dictionary's enumeration order, then list order.
    /// </summary>
    private void GetTilesArray(Dictionary<int, List<TileSequenceItem>> tileSequences, ref Vector3Int[] tilesArray) {
        var index = 0;
        foreach (var (y, rows) in tileSequences) {
            foreach (var tile in rows) {
                for (int x = tile.SX; x < tile.SX + tile.W; x++) {
                    tilesArray[index] = new Vector3Int(x, y);
                    index++;
                }
            }
        }
    }
}
