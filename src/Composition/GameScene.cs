/*
 * Builds the game scene in code. Build loads the data assets and makes one resource zone per
 * configured zone under GraphManager. It then makes the managers, sound text, rain prefab, water
 * animation and sawmill marker, and finally writes all of them into GraphManager's fields by name
 * through Set. Node and link prefabs are assembled as inactive object trees and turned into
 * prefabs by EngineLoop.MakePrefab, with PrefabAssets carrying the data assets and fonts they
 * share. Order matters where one piece is handed to another: zones exist before the zone manager
 * and the water animation take them, and the rain prefab is filled in before WeatherManager takes
 * the rain data.
 */
using System.Collections.Generic;
using System.Linq;
using CALLENEX.Audio;
using CALLENEX.Data;
using CALLENEX.Graph;
using CALLENEX.Quests;
using CALLENEX.Research;
using CALLENEX.SoundText;
using Dreamteck.Splines;
using TMPro;
using UnityEngine;
using UnityEngine.Tilemaps;
using UnityEngine.U2D;
using static CALLENEX.Composition.Compose;

namespace CALLENEX.Composition
{
    using TilemapDB = CALLENEX.TilemapDB.TilemapDB;

    /// <summary>
    /// The "game" scene: GraphManager with the resource zones under it, the managers it references and
    /// the node and link prefabs it spawns.
    /// </summary>
    internal static class GameScene
    {
        /// <summary>
        /// Rain tiles cover a RAIN_SIZE by RAIN_SIZE square centred on the object, and the trigger
        /// box has the same size.
        /// </summary>
        private const int RAIN_SIZE = 20;

        public static void Build()
        {
            // DataStorage, GraphData and TilemapDB are loaded from Resources by path, while the
            // zone list, quests and other configs below are looked up in DataStorage by ID.
            var dataStorage = Load<DataStorage>("Data/DataStorage");
            var graphData = Load<GraphData>("Data/GraphData");
            var tilemapDB = Load<TilemapDB>("Data/TilemapDB");
            // Made once per Build, so every node, pin and link prefab built here points at the
            // same assets and the same two fonts.
            var assets = new PrefabAssets(graphData, tilemapDB, dataStorage.AudioBridge, Load<MouseOverPinData>("Data/MouseOverPinData"));

            var graphManager = Add<GraphManager>("GraphManager");
            // Each zone gets its position i in DataStorage's zone list, which it keeps as
            // SiblingIndex.
            var zones = dataStorage.ResourceZones.Select((config, i) => ResourceZone(graphManager.transform, config, i, tilemapDB)).ToList();
            // Set copies the zone list into the field's own list type when the field is not
            // already of the list's type.
            var zoneManager = Add<ResourceZoneManager>("ResourceZoneManager").Set("_tilemapDB", tilemapDB).Set("ResourceZones", zones);

            var soundTextManager = Add<SoundTextManager>("SoundTextManager");
            // The sound text item is built inactive and handed to the manager as its prototype.
            var soundText = Add<SoundTextItem>("SoundText", soundTextManager.transform, false);
            var soundTextLabel = WorldLabel(soundText.transform, "Text");
            soundText.Set("_text", soundTextLabel.GetComponent<TextMeshPro>()).Set("_localize", soundTextLabel);
            soundTextManager.Set("_soundTextProto", soundText);

            // The rain prefab is an asset of its own, made once for the loaded weather data.
            var rain = dataStorage.GetConfig<WeatherData>("weather.rain");
            if (rain.Prefab == null)
            {
                // Set writes the Prefab field, or the backing field of a Prefab auto-property,
                // directly on the weather data.
                rain.Set("Prefab", RainPrefab(rain));
            }

            // Only zones that are not renovated give their TilemapRenderers to the water
            // animation.
            Add<WaterAnimationSettingHandler>("WaterAnimation").Set("_setting", Load<Setting>("Settings/WaterAnimation"))
                .Set("_renderers", zones.Where(zone => !zone.Config.IsRenovated).Select(zone => zone.Tilemap.GetComponent<TilemapRenderer>()));

            // The marker is built and set up before GraphManager's own fields are written.
            SawmillObjective(graphManager.transform, graphData, dataStorage);

            // One MeshRenderer object serves both as the grid background renderer and, through its
            // transform, as the grid plane.
            var grid = Add<MeshRenderer>("GridBackground");
            // The intro logo holds an active Common child and an inactive Prologue child.
            var logo = Obj("IntroLogo").transform;
            // Every field goes in through Set, which looks the name up along the type chain and
            // throws MissingFieldException when no class in it has that field. WeatherManager gets
            // the same rain data whose Prefab was filled in above.
            graphManager.Set("GraphData", graphData).Set("_gameRuntime", Load<GameRuntime>("Data/GameRuntime")).Set("_tilemapDB", tilemapDB)
                .Set("_gridBackgroundRenderer", grid).Set("_gridPlaneTransform", grid.transform)
                .Set("_emptyNodePrefab", NodePrefab(assets)).Set("_linkPrefab", LinkPrefab(assets, dataStorage))
                .Set("_resourceZoneManager", zoneManager).Set("_soundTextManager", soundTextManager)
                .Set("_weatherManager", Add<WeatherManager>("WeatherManager").Set("_graphData", graphData).Set("_rain", rain))
                .Set("_locationRenderer", Add<GraphLocationRenderer>("LocationRenderer"))
                .Set("_graphMapGenerator", Add<GraphMapGenerator>("MapGenerator").Set("_tilemapDB", tilemapDB))
                .Set("_introLogoPosition", logo).Set("_introLogoCommon", Obj("Common", logo)).Set("_introLogoPrologue", Obj("Prologue", logo, false))
                .Set("_endGameQuest", dataStorage.GetConfig<QuestDataSO>("quest.main.07"));
        }

        /// <summary>
        /// A zone's tiles live in the TilemapDB slice of its index among the configured zones. Zones
        /// whose tiles can be taken and grown track outsiders; a zone with a nested tile draws it on a
        /// detail layer.
        /// </summary>
        private static BaseResourceZone ResourceZone(Transform graph, ResourceZoneDataSO config, int index, TilemapDB tilemapDB)
        {
            // Renovated zones get the RenovationResourceZone component, and every zone object is
            // named by its config ID.
            var zone = config.IsRenovated ? Add<RenovationResourceZone>(config.ID, graph) : Add<BaseResourceZone>(config.ID, graph);
            zone.SiblingIndex = index;
            zone.Set("_tilemapDB", tilemapDB).Set("_config", config).Set("_tilemap", Layer(zone, "Tiles"));
            // Without a nested tile base, no Details layer is made and _levelOneTilemap stays
            // unset.
            if (config.NestedTileBase != null)
            {
                zone.Set("_levelOneTilemap", Layer(zone, "Details"));
            }

            return zone;
        }

        private static Tilemap Layer(Component zone, string name)
        {
            // Each layer is a child holding a Tilemap and its TilemapRenderer on the same object.
            var tilemap = Add<Tilemap>(name, zone.transform);
            tilemap.With<TilemapRenderer>();
            return tilemap;
        }

        /// <summary>
        /// The sawmill's marker, shown from the quest that asks to build it until the side quest that
        /// asks to move it there is done; quest objectives find it on the map. Its outline is laid out
        /// as the editor lays it out.
        /// </summary>
        private static void SawmillObjective(Transform graph, GraphData graphData, DataStorage dataStorage)
        {
            // The marker hangs under GraphManager and holds a Container with the construction icon
            // and a Title label.
            var objective = Add<NodeObjective>("Objective.Sawmill", graph);
            objective.transform.position = new Vector3(46f, 150f);
            var container = Obj("Container", objective.transform).transform;
            var title = WorldLabel(objective.transform, "Title");
            // Setup is called last, after every field in the chain has been written.
            objective.Set("_graphData", graphData).Set("_initialQuest", dataStorage.GetConfig<QuestDataSO>("quest.main.02"))
                .Set("_finalQuest", dataStorage.GetConfig<QuestDataSO>("quest.side.01")).Set("IsMoveObjective", true)
                .Set("_nodeConfig", dataStorage.GetConfig<ConstructionData>("construction.sawmill"))
                .Set("_collider", objective.With<BoxCollider2D>()).Set("_sh", Shape(objective, 8)).Set("_sr", objective.With<SpriteShapeRenderer>())
                .Set("_container", container).Set("_constructionSR", Sprite(container, "Icon"))
                .Set("_title", title.GetComponent<TextMeshPro>()).Set("_titleLocalize", title).Set("_titleRect", title.transform)
                .Setup();
        }

        private static SpriteShapeController Shape(Component target, int points)
        {
            var shape = target.With<SpriteShapeController>();
            // Points are inserted at the origin, one for each index from 0 to points - 1.
            for (var i = 0; i < points; i++)
            {
                shape.spline.InsertPointAt(i, Vector3.zero);
            }

            return shape;
        }

        private static BaseWeatherObject RainPrefab(WeatherData weather)
        {
            var rain = Add<RainWeatherObject>("Rain", null, false);
            rain.gameObject.layer = LayerMask.NameToLayer("Weather");
            var tilemap = rain.With<Tilemap>();
            // With RAIN_SIZE 20 the block runs from -10 to 9 on x and y and is one layer deep.
            // That makes 400 cells, matching the 400 tiles repeated from the weather's TileBase.
            var area = new BoundsInt(-RAIN_SIZE / 2, -RAIN_SIZE / 2, 0, RAIN_SIZE, RAIN_SIZE, 1);
            tilemap.SetTilesBlock(area, Enumerable.Repeat(weather.TileBase, RAIN_SIZE * RAIN_SIZE).ToArray());
            var trigger = rain.With<BoxCollider2D>();
            // The box is a trigger sized to the tile square, 20 by 20.
            trigger.isTrigger = true;
            trigger.size = new Vector2(RAIN_SIZE, RAIN_SIZE);
            rain.With<Rigidbody2D>();
            rain.Set("WeatherData", weather).Set("_tilemap", tilemap).Set("_tilemapRenderer", rain.With<TilemapRenderer>());
            // The component is read from the object MakePrefab returns, not from the object built
            // here.
            return EngineLoop.MakePrefab(rain.gameObject).GetComponent<RainWeatherObject>();
        }

        private static SpriteRenderer Sprite(Transform parent, string name, bool active = true) => Add<SpriteRenderer>(name, parent, active);

        /// <summary>
        /// Builds the node as an inactive tree, with sprites and labels for each state group, then
        /// wires NodeStencilHandler, NodeView, NodeState and BaseNode by field name.
        /// </summary>
        private static GameObject NodePrefab(PrefabAssets assets)
        {
            // The node has no parent, so it keeps the default layer, and Obj gives every child its
            // parent's layer.
            var node = Add<BaseNode>("Node", null, false);
            var t = node.transform;
            var state = node.With<NodeState>();
            var view = node.With<NodeView>();

            var shadow = Sprite(t, "Shadow");
            var body = Sprite(t, "Body");
            var header = Sprite(t, "Header");
            var footer = Sprite(t, "Footer");
            var title = WorldLabel(t, "Title", false);

            var cursor = Obj("Cursor", t);
            var underConstruction = Obj("UnderConstruction", t, false);
            var progress = WorldLabel(underConstruction.transform, "Progress");
            var work = Obj("Work", t, false);
            // ProductionStatus sits inside Work, so its sprites can show only while Work is
            // active.
            var status = Obj("ProductionStatus", work.transform).transform;
            var noResources = Sprite(status, "NoResources");
            var noMaintenance = Sprite(status, "NoMaintenance");
            var paused = Sprite(status, "Paused");
            var statusMask = Sprite(status, "Mask");
            var progressBar = Sprite(work.transform, "ProgressBar");
            // The Locked, UnderConstruction and Work groups start inactive, while Cursor and
            // Efficiency start active.
            var locked = Obj("Locked", t, false);
            var efficiency = Obj("Efficiency", t);
            var efficiencyMask = Sprite(efficiency.transform, "Mask");
            var efficiencyText = WorldLabel(efficiency.transform, "Text").GetComponent<TextMeshPro>();

            // The stencil handler is built first because the view takes it as _stencilHandler. The
            // status sprites and the efficiency mask and text go to both components.
            var stencil = node.With<NodeStencilHandler>().Set("_productionStatusMaskRenderer", statusMask)
                .Set("_noResourcesProductionStatus", noResources).Set("_noMaintenanceProductionStatus", noMaintenance)
                .Set("_pauseProductionStatus", paused).Set("_efficiency", new[] { efficiencyMask }).Set("_efficiencyText", efficiencyText);

            // Each renderer list gets a one-element array of the matching sprite. WorldLabel makes
            // its object as a UI object, so the title's transform is a RectTransform and its cast
            // holds.
            view.Set("_baseNode", node).Set("_bodyRenderers", new[] { body }).Set("_shadowRenderers", new[] { shadow })
                .Set("_headerRenderers", new[] { header }).Set("_footerRenderers", new[] { footer })
                .Set("_titleRectTransforms", new[] { (RectTransform)title.transform }).Set("_titleLocalize", new[] { title })
                .Set("_cursorStateParent", cursor).Set("_underConstructionStateParent", underConstruction)
                .Set("_workStateParent", work).Set("_lockedStateParent", locked)
                .Set("_cursorBodyRenderer", Sprite(cursor.transform, "Body")).Set("_cursorBodyColor", new Color(1f, 1f, 1f, 0.5f))
                .Set("_cursorBodyOverlapColor", new Color(1f, 0.3f, 0.3f, 0.5f))
                .Set("_cursorOutOfMaintenanceRadius", Sprite(cursor.transform, "OutOfMaintenanceRadius", false).transform)
                .Set("_copyTipText", Obj("CopyTip", cursor.transform, true, true).transform)
                .Set("_underConstructionProgressRTText", progress.transform).Set("_underConstructionProgressText", progress.GetComponent<TextMeshPro>())
                .Set("_workOverlapObject", Sprite(work.transform, "Overlap", false)).Set("_workFooterMaskTransform", Sprite(work.transform, "FooterMask"))
                .Set("_workProgressBarRenderer", progressBar).Set("_workProgressBarTransform", progressBar.transform)
                .Set("_workShadowObject", Obj("Shadow", work.transform, false)).Set("_lockedIconTransform", Sprite(locked.transform, "Icon").transform)
                .Set("_productionStatusRoot", status.gameObject).Set("_noResourcesProductionStatus", noResources)
                .Set("_noMaintenanceProductionStatus", noMaintenance).Set("_pauseProductionStatus", paused)
                .Set("_effectRain", Sprite(work.transform, "EffectRain")).Set("_efficiencyObject", efficiency)
                .Set("_efficiencyMask", efficiencyMask).Set("_efficiencyText", efficiencyText).Set("_stencilHandler", stencil);

            // The pin template is built inside the node's tree under Pins and is not passed to
            // MakePrefab by itself.
            state.Set("_graphData", assets.GraphData).Set("_baseNode", node).Set("_defaultPin", PinTemplate(Obj("Pins", t).transform, assets));
            // Pins start as an empty list, and the influence circle is an inactive Radius child.
            node.Set("_graphData", assets.GraphData).Set("_tilemapDB", assets.TilemapDB).Set("_audioBridge", assets.AudioBridge)
                .Set("_collider", node.With<BoxCollider2D>()).Set("_nodeState", state).Set("_view", view)
                .Set("_pinsList", new List<BasePin>()).Set("_radiusShape", InfluenceRadius(t));
            return EngineLoop.MakePrefab(node.gameObject);
        }

        /// <summary>
        /// The dotted influence circle: a closed shape whose points the controller places.
        /// </summary>
        private static InfluenceDiameterController InfluenceRadius(Transform node)
        {
            var radius = Add<InfluenceDiameterController>("Radius", node, false);
            // The circle uses eight points, like the sawmill marker's outline.
            return radius.Set("_sr", radius.With<SpriteShapeRenderer>()).Set("_sh", Shape(radius, 8));
        }

        private static GameObject PinTemplate(Transform pins, PrefabAssets assets)
        {
            var pin = Add<BasePin>("Pin", pins, false);
            // Pin titles start with Localize off and sit 0.4 to the right of the pin.
            var title = WorldLabel(pin.transform, "Title", false);
            ((RectTransform)title.transform).anchoredPosition = new Vector2(0.4f, 0f);
            pin.Set("_audioBridge", assets.AudioBridge).Set("_mouseOverPinData", assets.MouseOverPinData)
                .Set("_pinModel", Sprite(pin.transform, "Model")).Set("_pinTitleTransform", title.transform)
                .Set("_pinTitleTMP", title.GetComponent<TextMeshPro>()).Set("_pinTitleLocalized", title)
                .Set("_positiveFont", assets.PositiveFont).Set("_negativeFont", assets.NegativeFont);
            return pin.gameObject;
        }

        private static GameObject LinkPrefab(PrefabAssets assets, DataStorage dataStorage)
        {
            // Like the node, the link is built inactive with no parent before MakePrefab.
            var link = Add<BaseLink>("Link", null, false);
            var t = link.transform;
            var computer = link.With<SplineComputer>();
            // A link is drawn between its two end points; a train link spreads its own points between them.
            computer.SetPoints(new SplinePoint[2]);
            var path = link.With<PathGenerator>();
            path.spline = computer;
            // Start and end corners, the cost gap and the whole path are coloured by these keys.
            path.colorModifier.keys = Enumerable.Range(0, 4).Select(_ => new ColorKey { start = 0, end = 1, color = Color.white }).ToArray();
            var colliderGenerator = link.With<PolygonColliderGenerator>();
            // The path renderer and the collider generator both read the same SplineComputer.
            colliderGenerator.spline = computer;

            var cost = WorldLabel(t, "Cost");
            cost.gameObject.SetActive(false);
            // The cost text is an inactive WorldLabel, and the view takes both its Localize and
            // its TextMeshPro.
            var view = link.With<LinkView>().Set("_renderer", path).Set("_computer", computer).Set("_meshRenderer", link.With<MeshRenderer>())
                .Set("_costTextLocalize", cost).Set("_costText", cost.GetComponent<TextMeshPro>())
                .Set("_dragSpriteRenderer", Sprite(t, "Drag", false)).Set("_commonMaterial", new Material()).Set("_metroMaterial", new Material());

            // The follower rides the link's own spline, and its text is laid along the same
            // spline.
            var follower = Add<LinkFollower>("Follower", t);
            var splineFollower = follower.With<SplineFollower>();
            splineFollower.spline = computer;
            var followerCollider = follower.With<CircleCollider2D>();
            followerCollider.isTrigger = true;
            var text = WorldLabel(follower.transform, "Text");
            var textAlongSpline = text.With<TextAlongSpline>().Set("_splineComputer", computer).Set("_splineFollower", splineFollower)
                .Set("_textComponent", text.GetComponent<TextMeshPro>());
            // The same TextAlongSpline goes into both _followerTextAlongSpline and
            // TextAlongSpline. Set falls back to an auto-property's backing field when no field
            // has the plain name.
            follower.Set("_follower", splineFollower).Set("_followerCollider", followerCollider).Set("_followerRigidbody", follower.With<Rigidbody2D>())
                .Set("_followerTextLocalized", text).Set("_followerText", text.GetComponent<TextMeshPro>())
                .Set("_followerTextAlongSpline", textAlongSpline).Set("TextAlongSpline", textAlongSpline)
                .Set("_followerSR", Sprite(follower.transform, "Sprite")).Set("_commonSprite", new Sprite())
                .Set("_waterSprite", new Sprite()).Set("_trainSprite", new Sprite());

            // The water and research configs are looked up by ID in DataStorage, and the speed
            // modifiers are passed as a one-element array.
            link.Set("_graphData", assets.GraphData).Set("_tilemapDB", assets.TilemapDB).Set("_audioBridge", assets.AudioBridge)
                .Set("_mouseOverPinData", assets.MouseOverPinData).Set("_computer", computer).Set("_colliderGenerator", colliderGenerator)
                .Set("_waterResourceZoneConfig", dataStorage.GetConfig<ResourceZoneDataSO>("resourcezone.water"))
                .Set("_waterLinkResearchConfig", dataStorage.GetConfig<ResearchConfigSO>("research.waterlinks"))
                .Set("_researchSpeedModifiers", new[] { dataStorage.GetConfig<ResearchConfigSO>("research.linkspeed") })
                .Set("View", view).Set("Follower", follower);
            return EngineLoop.MakePrefab(link.gameObject);
        }

        /// <summary>
        /// The assets the node, pin and link prefabs point to.
        /// </summary>
        private sealed class PrefabAssets
        {
            public readonly GraphData GraphData;
            public readonly TilemapDB TilemapDB;
            public readonly AudioBridge AudioBridge;
            public readonly MouseOverPinData MouseOverPinData;
            /// <summary>
            /// The fonts are new font assets made with each PrefabAssets, and every pin template
            /// shares them through _positiveFont and _negativeFont.
            /// </summary>
            public readonly TMP_FontAsset PositiveFont = ScriptableObject.CreateInstance<TMP_FontAsset>();
            public readonly TMP_FontAsset NegativeFont = ScriptableObject.CreateInstance<TMP_FontAsset>();

            public PrefabAssets(GraphData graphData, TilemapDB tilemapDB, AudioBridge audioBridge, MouseOverPinData mouseOverPinData)
            {
                GraphData = graphData;
                TilemapDB = tilemapDB;
                AudioBridge = audioBridge;
                MouseOverPinData = mouseOverPinData;
            }
        }
    }
}
