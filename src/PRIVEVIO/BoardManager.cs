using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using TriangleNet;
using TriangleNet.Geometry;
using TriangleNet.Meshing;
using TriangleNet.Topology;

namespace PRIVEVIO
{
    public class BoardManager : MonoBehaviour 
    {
        [Header("Variables to configure level generation")]
        public int seed = 100; //The seed to use for generating the pseudorandom numbers
        public int numberOfRooms = 20; //The number of rooms to generate
        public int minRoomSize = 4; //The minimum size of a room
        public int maxRoomSize = 8; //The maximum size of a room
        public float tileSize = 20f; //The size of a tile in pixels
        public float percentMainRooms = 0.4f; //The percentage of defined main rooms from all the rooms generated
        public float pixelsToUnits = 100f; //The number of pixels that equal to 1 unit in the game world
        public float obstaclePercent = 0.5f; //The percentage of room size that are filled with blocking obstacles
        public float temporaryObstaclePercent = 0.5f; //The percentage of obstacles that are destructible to create dilemmas for player

        [Header ("Dungeon Mode")]
        public bool is3D; //Defines whether its a 2D or 3D Dungeon

        [Header("Dungeon Theme")]
        public PRIVEVIODungeonTheme dungeonTheme; //The theme of the dungeon - composed of tilesets for the walls, floors, and entrances/exits

        public bool spawnFloorUnderWalls = false; //Whether to spawn floor colliders under walls
        public bool spawnFloorUnderEntrance = false; //Whether to spawn floor colliders under entrance
        public bool spawnFloorUnderExit = false; //Whether to spawn floor colliders under exits

        [HideInInspector] public Transform dungeonParent;
        [HideInInspector] public List<Room> roomList = new List<Room>();
        [HideInInspector] public TileType[,] levelGrid; //An array containing type of tile for each location of the array
        [HideInInspector] public DamageableTypes[,] interactablesGrid; //An array keeping track of the types of interactables

        [HideInInspector] public int xSize; //The size in the x direction of the dungeon grid
        [HideInInspector] public int ySize; //The size in the y direction of the dungeon grid

        [HideInInspector] public float tilesize_InWorldUnits; //The tile size measured in world units

        [Header("Player Offset")]
        public Vector3 playerOffset;

        [Header("Enemy Prefab")]
        public Vector3 enemyOffset;

        [Header("Item Offsets")]
        public Vector3 itemOffset;
        public GameObject itemContainerPrefab; //The prefabs for containers for items

        //Variables keeping track of the start room
        int startRoomMinX;
        int startRoomMinY;
        int startRoomMaxX;
        int startRoomMaxY;

        [Header("Potion of Strength")]
        public Item potionOfStrength; //The item prefab to spawn for potion of strength

        [Header("Scroll of Upgrade")]
        public Item scrollOfUpgrade; //The item prefab to spawn for scroll of upgrade

        //The different types of tiles to place in the game
        public enum TileType
        {
            Empty, MainRoom, MainRoomObstacle, HallwayRoom, HallwayRoomObstacle, Hallway, Wall, Entrance, Exit, PermanentObstacle
        }

        //The different types of interactable objects in the game
        public enum DamageableTypes
        {
            NULL, PLAYER, ENEMY, DESTRUCTABLE_OBJECT
        }

        Queue<Coord> shuffledTileCoords; //A queue of the shuffled coordinates of the tiles of the whole map
        bool[,] mapFlags; //Used to keep track of which tiles have been visited to enable complete access of map

        private IEnumerator GenerateLevel()
        {
            bool generatedDungeon = false; //Whether the generator has produced a level that is fully accessible from the start

            Coord entranceCoord = new Coord(-1, -1);

            while (!generatedDungeon) //Generate a level until it meets the criteria
            {
                //Generate a unique seed for the level
                seed = Random.Range(System.Int32.MinValue + 1, System.Int32.MaxValue);

                tilesize_InWorldUnits = tileSize / pixelsToUnits; //Calculate the tile size

                Random.InitState(seed); //Set the random state to the current seed

                ClearLevel();

                // Colliders of an attempt that is retried are kept in this holder, so the next
                // ClearLevel removes them.
                if (dungeonParent == null)
                {
                    dungeonParent = new GameObject("Dungeon_Holder").transform;
                }

                roomList.Clear();

                float meanWidth = 0f;
                float meanBreadth = 0f;

                //This list holds the collider components of all rooms so that we can detect collisions between them
                List<BoxCollider2D> roomColliders = new List<BoxCollider2D>();
                List<Vector3> roomPositions = new List<Vector3>();

                //1. Randomly generate a collection of room objects
                for (int i = 0; i < numberOfRooms; i++)
                {
                    //To start, each room is together at the origin position and slowly fan out and diverge as we space them out more and more
                    Vector2 circlePoint = Random.insideUnitCircle * numberOfRooms;
                    Room room = new Room(i, new Coord(Mathf.RoundToInt(circlePoint.x), Mathf.RoundToInt(circlePoint.y)), Random.Range(minRoomSize, maxRoomSize + 1), Random.Range(minRoomSize, maxRoomSize + 1), false);

                    meanWidth += room.width;
                    meanBreadth += room.breadth;

                    roomList.Add(room);

                    GameObject roomCol = new GameObject("RoomCollider_" + i);
                    roomCol.transform.position = new Vector3(room.position.x, room.position.y, 0f);
                    roomCol.transform.parent = dungeonParent;
                    BoxCollider2D colComp = roomCol.AddComponent<BoxCollider2D>();
                    Rigidbody2D rbComp = roomCol.AddComponent<Rigidbody2D>();
                    rbComp.gravityScale = 0f;

                    colComp.size = new Vector2(room.width, room.breadth);
                    colComp.offset = new Vector2(room.width * 0.5f, room.breadth * 0.5f);

                    roomColliders.Add(colComp);
                    roomPositions.Add(roomCol.transform.position);
                }

                meanWidth = meanWidth / (numberOfRooms * 1.0f);
                meanBreadth = meanBreadth / (numberOfRooms * 1.0f);

                //2. Relax the collection of room objects such that they do not overlap
                bool gotCollisions = true;
                int n = 0;

                // The relaxation stops after 1000 passes even if rooms still overlap, so later
                // steps must tolerate some overlap between rooms.
                while (gotCollisions && n < 1000)
                {
                    n++;

                    if (gotCollisions)
                    {
                        gotCollisions = false;
                    }

                    for (int i = 0; i < roomColliders.Count; i++)
                    {
                        Vector2 totalNormal = Vector2.zero;

                        for (int j = 0; j < roomColliders.Count; j++)
                        {
                            if (j != i) //Make sure we aren't checking the colission of the same room with itself
                            {
                                if (roomColliders[i].bounds.Intersects(roomColliders[j].bounds))
                                {
                                    gotCollisions = true;

                                    //Get a vector that points from the center of j to the center of i, basically determine the shortest distance to move room i out of room j
                                    Vector3 normal = roomColliders[i].transform.position - roomColliders[j].transform.position;

                                    // Weight is 1/distance: the unit vector is divided by the
                                    // magnitude again, so overlapping rooms whose centres are
                                    // close push apart harder. Two centres 2 units apart give a
                                    // push of 0.5; 0.5 apart give 2. Rooms at the same position
                                    // are pushed one unit apart along x, the lower index left.
                                    if (normal == Vector3.zero)
                                    {
                                        normal = new Vector3(Mathf.Sign(i - j), 0f, 0f);
                                    }
                                    normal = normal.normalized / normal.magnitude;

                                    totalNormal += new Vector2(normal.x, normal.y);
                                }
                            }
                        }

                        // Positions are accumulated as floats in roomPositions while the room and
                        // collider snap to whole numbers, so small pushes below half a unit still
                        // add up across passes instead of being lost to rounding.
                        roomPositions[i] += new Vector3(totalNormal.x, totalNormal.y, 0f); //Update positions only a bit at a time

                        Vector3 tempPos = roomPositions[i];

                        // Rooms keep integer positions because every later step indexes the tile
                        // grid from room.position.
                        roomList[i].SetPosition(Mathf.RoundToInt(tempPos.x), Mathf.RoundToInt(tempPos.y));

                        //Set the position of the room collider accordingly
                        roomColliders[i].transform.position = new Vector3(roomList[i].position.x, roomList[i].position.y, Mathf.RoundToInt(tempPos.z));
                    }
                }

                //3. Determine the main rooms which are significantly larger than average

                float mainRoomDeviation = 1.25f; //One way to specify how significantly larger is via a deviation from the mean in terms of ratio

                List<int> mainRoomIDs = new List<int>(); //This list stores id's of all rooms that are significantly larger than the rest so we can label them as main rooms
                int minNumberOfMainRooms = Mathf.FloorToInt(numberOfRooms * percentMainRooms); //Minimum percentage of rooms that must be main rooms
                n = 0;
                int numberOfTries = 10;

                // Each try lowers the size threshold by 10 percent (1.25, 1.125, 1.0125, ...), and
                // the last try falls back to the mean, so the loop ends after 10 tries even if too
                // few main rooms qualify.
                while (mainRoomIDs.Count < minNumberOfMainRooms && n < numberOfTries)
                {
                    n++;

                    float minWidth = meanWidth * mainRoomDeviation;
                    float minBreadth = meanBreadth * mainRoomDeviation;

                    // The list is rebuilt from scratch each try so rooms are not counted twice
                    // when the threshold drops.
                    mainRoomIDs.Clear();

                    //Iterate through all the rooms. Designate a room that is at least as large as the deviation as a main room
                    for (int i = 0; i < numberOfRooms; i++)
                    {
                        // The cap of 1.25 times the minimum stops one permissive pass from marking
                        // nearly every room as main; with 20 rooms and 0.4 the minimum is 8 and at
                        // most 10 rooms are taken.
                        if (roomList[i].width >= minWidth && roomList[i].breadth >= minBreadth && mainRoomIDs.Count < minNumberOfMainRooms * 1.25f) //Account for some extra numbers of main rooms as well
                        {
                            mainRoomIDs.Add(i);
                        }
                    }

                    //If we don't find a large enough number of main rooms, lower the deviation threshold and restart the process of finding main rooms
                    if (n < numberOfTries - 1)
                    {
                        mainRoomDeviation = mainRoomDeviation * 0.9f;
                    }
                    else
                    {
                        mainRoomDeviation = 1.0f; //If all fails, simply use the mean room size as the threshold for main rooms
                    }
                }

                //4. Construct a Delaunay triangulation of the randomly generated edges
                List<Vector3> mainRoomMidPoints = new List<Vector3>(); //Store the midpoints of the main rooms in separate list
                // Triangle.NET needs at least three non-collinear vertices to produce triangles;
                // with fewer main rooms the edge list stays empty and no hallways are built.
                Polygon delauneyPolygon = new Polygon(); //Information on the main rooms to be passed to the triangulation library

                //Add the vertices of all main rooms for triangulation
                for (int i = 0; i < mainRoomIDs.Count; i++)
                {
                    Room mainRoom = roomList[mainRoomIDs[i]];
                    Vector3 tempMidPoint = (mainRoom.GetMidPoint());

                    delauneyPolygon.Add(new TriangleNet.Geometry.Vertex(tempMidPoint.x, tempMidPoint.y));
                    mainRoomMidPoints.Add(tempMidPoint);
                }

                //Apply Delauney Triangulation
                IMesh delauneyTriangulation = delauneyPolygon.Triangulate();

                List<EdgeNode> edges = new List<EdgeNode>(); //Stores information for calculating the minimum spanning tree
                //Information from the delauney triangles correspond to the midpoints of the main rooms and not the actual rooms themselves
                //Extract the vertices of each triangle and maintain uniqueness among the edges of Triangle
                foreach (Triangle t in delauneyTriangulation.Triangles)
                {
                    for (int i = 2; i >= 0; i--)
                    {
                        Vector3 vertexA = new Vector3((float)t.GetVertex(i).x, (float)t.GetVertex(i).y, 0f);
                        int index = ((i - 1) >= 0) ? (i - 1) : 2;
                        Vector3 vertexB = new Vector3((float)t.GetVertex(index).x, (float)t.GetVertex(index).y, 0f);

                        // Room ids are found back by matching the exact float midpoint, so two
                        // main rooms sharing a midpoint would both map to the first one found.
                        int roomA_id = mainRoomIDs[mainRoomMidPoints.IndexOf(vertexA)];
                        int roomB_id = mainRoomIDs[mainRoomMidPoints.IndexOf(vertexB)];

                        // Squared length is enough here because it only orders edges and keeps the
                        // same order as true length.
                        float length = Vector3.SqrMagnitude(vertexA - vertexB);

                        EdgeNode newEdge = new EdgeNode(roomA_id, roomB_id, length);

                        // Each shared triangle side is seen twice; Contains relies on EdgeNode
                        // equality to keep one copy.
                        if (edges.Contains(newEdge) == false)
                        {
                            edges.Add(newEdge);
                        }
                    }
                }

                //Mark a random room as being connected to kickstart the process of connecting mst
                roomList[mainRoomIDs[Random.Range(0, mainRoomIDs.Count)]].SetConnected();
                //Sort the edges based off their lengths, with room connections only sorted amongst little length
                edges.Sort((EdgeNode a, EdgeNode b) =>
                {
                    // Edges touching any connected room get -100000 so they sort before all edges
                    // between two unconnected rooms; this turns a plain length sort into Prim's
                    // order, picking the shortest edge that leaves the connected set. It assumes
                    // squared lengths stay well under 100000.
                    int cA = (roomList[a.vertexA].connected == false && roomList[a.vertexB].connected == false) ? 0 : -100000;
                    int cB = (roomList[b.vertexA].connected == false && roomList[b.vertexB].connected == false) ? 0 : -100000;

                    return (a.length + cA).CompareTo(b.length + cB);
                });

                //Now we have a list of edges, we pick an edge amongst unconnected edges with the least length.
                List<EdgeNode> unUsedEdges = new List<EdgeNode>();
                List<EdgeNode> minimumSpanningTree = new List<EdgeNode>();
                n = 0;
                // The loop ends when the front edge touches no connected room, which after the
                // sort means no edge reaches the tree any more; the cap of 50 bounds it to at most
                // 50 tree edges.
                while (n < 50 && edges.Count > 0 && (roomList[edges[0].vertexA].connected || roomList[edges[0].vertexB].connected)) //Ensures the loop doesn't go on indefinetly
                {
                    n++;

                    int indexA = edges[0].vertexA;
                    int indexB = edges[0].vertexB;

                    minimumSpanningTree.Add(edges[0]);
                    roomList[indexA].SetConnected();
                    roomList[indexB].SetConnected();

                    // Walking backwards keeps indices valid while removing. Index 0 is the edge
                    // just used, so it is dropped without being stored; every other edge now
                    // inside the tree is kept as a spare for loops.
                    for (int i = edges.Count - 1; i > -1; i--) //Store the edges that will no longer be used in a separate list, only used as a measure to get two edges between main rooms
                    {
                        if (roomList[edges[i].vertexA].connected && roomList[edges[i].vertexB].connected)
                        {
                            if (i != 0)
                            {
                                unUsedEdges.Add(edges[i]);
                            }

                            edges.RemoveAt(i);
                        }
                    }

                    //Sort the edges based off their lengths, with a connection only mattering when choosing between unconnected edges
                    edges.Sort((EdgeNode a, EdgeNode b) =>
                    {
                        int cA = (roomList[a.vertexA].connected == false && roomList[a.vertexB].connected == false) ? 0 : -100000;
                        int cB = (roomList[b.vertexA].connected == false && roomList[b.vertexB].connected == false) ? 0 : -100000;

                        return (a.length + cA).CompareTo(b.length + cB);
                    });
                }

                //Select a random number of edges that should not have been considered in the original minimum spanning tree and add them to the tree
                int numberOfEdgesToAdd = Mathf.CeilToInt((unUsedEdges.Count) * 0.15f);

                for (int i = 0; i < numberOfEdgesToAdd; i++)
                {
                    int randomEdge = Random.Range(0, unUsedEdges.Count);
                    minimumSpanningTree.Add(unUsedEdges[randomEdge]);
                    unUsedEdges.RemoveAt(randomEdge);
                }

                List<BoxCollider2D> hallwayColliders = new List<BoxCollider2D>();

                //Create hallways between all the main rooms in the minimum spanning tree
                for (int i = 0; i < minimumSpanningTree.Count; i++)
                {
                    Room roomA = roomList[minimumSpanningTree[i].vertexA];
                    Room roomB = roomList[minimumSpanningTree[i].vertexB];

                    Vector3 roomAMidPoint = roomA.GetMidPoint();
                    Vector3 roomBMidPoint = roomB.GetMidPoint();
                    Vector3 centerMidPoints = (roomAMidPoint + roomBMidPoint) * 0.5f;
                    centerMidPoints.x = Mathf.RoundToInt(centerMidPoints.x);
                    centerMidPoints.y = Mathf.RoundToInt(centerMidPoints.y);

                    // topLeft holds the left edge and top side, and bottomRight holds the right
                    // edge and bottom side (position is the bottom-left corner).
                    Vector2 topLeftA = new Vector2(roomA.position.x, roomA.position.y + roomA.breadth);
                    Vector2 bottomRightA = new Vector2(roomA.position.x + roomA.width, roomA.position.y);
                    Vector2 topLeftB = new Vector2(roomB.position.x, roomB.position.y + roomB.breadth);
                    Vector2 bottomRightB = new Vector2(roomB.position.x + roomB.width, roomB.position.y);

                    //Check whether a vertical hallway is sufficient to connect both main rooms
                    if (topLeftA.x < centerMidPoints.x && bottomRightA.x > centerMidPoints.x && topLeftB.x < centerMidPoints.x && bottomRightB.x > centerMidPoints.x)
                    {
                        hallwayColliders.Add(CreateHallways(centerMidPoints.x, roomAMidPoint.y, centerMidPoints.x, roomBMidPoint.y));
                    }
                    //Check whether a horizontal hallway is sufficient to connect both main rooms
                    else if (topLeftA.y > centerMidPoints.y && bottomRightA.y < centerMidPoints.y && topLeftB.y > centerMidPoints.y && bottomRightB.y < centerMidPoints.y)
                    {
                        hallwayColliders.Add(CreateHallways(roomAMidPoint.x, centerMidPoints.y, roomBMidPoint.x, centerMidPoints.y));
                    }
                    //We need becond a straight horizontal and vertical hallway to connect both main rooms
                    else
                    {
                        //Randomize whether the hallway pathfinds form top down or bottom up
                        if (Random.value < 0.5f)
                        {
                            // The two segments form an L that meets at the corner (A.x, B.y); the
                            // other branch uses the corner (B.x, A.y).
                            hallwayColliders.Add(CreateHallways(roomAMidPoint.x, roomAMidPoint.y, roomAMidPoint.x, roomBMidPoint.y));
                            hallwayColliders.Add(CreateHallways(roomBMidPoint.x, roomBMidPoint.y, roomAMidPoint.x, roomBMidPoint.y));
                        }
                        else
                        {
                            hallwayColliders.Add(CreateHallways(roomBMidPoint.x, roomBMidPoint.y, roomBMidPoint.x, roomAMidPoint.y));
                            hallwayColliders.Add(CreateHallways(roomAMidPoint.x, roomAMidPoint.y, roomBMidPoint.x, roomAMidPoint.y));
                        }
                    }
                }

                int entranceRoomIndex = mainRoomIDs[Random.Range(0, mainRoomIDs.Count)]; //Set the entrance room to be a random main room

                int dMinX = int.MaxValue;
                int dMinY = int.MaxValue;
                // MinValue + 1 leaves room so later subtraction cannot overflow on the sentinel.
                int dMaxX = int.MinValue + 1;
                int dMaxY = int.MinValue + 1;

                //Calculate the size of the resulting dungeon
                //Account for the fact that sizes may have doubles, resulting in instances in which floats are rounded down and doubles are rounded up (Tile Map is smaller in Unity that actual calculated number)
                List<int> connectedRooms = new List<int>(); //A list that holds the indexes of the rooms that have been connected during this phase

                // Only rooms touched by a hallway collider are kept, so rooms that neither grew
                // into the tree nor lie under a hallway are dropped from the level.
                for (int i = 0; i < roomColliders.Count; i++)
                {
                    bool connected = false; //Whether the room is connected

                    for (int j = 0; j < hallwayColliders.Count; j++)
                    {
                        if (hallwayColliders[j].bounds.Intersects(roomColliders[i].bounds))
                        {
                            connected = true;
                            break;
                        }
                    }

                    if (connected)
                    {
                        connectedRooms.Add(i);

                        // The comparison uses the float position but stores the rounded one, so a
                        // room at 3.4 sets dMinX to 3.
                        if (roomColliders[i].transform.position.x < dMinX)
                        {
                            dMinX = Mathf.RoundToInt(roomColliders[i].transform.position.x);
                        }
                        if (roomColliders[i].transform.position.y < dMinY)
                        {
                            dMinY = Mathf.RoundToInt(roomColliders[i].transform.position.y);
                        }
                        if ((roomColliders[i].transform.position.x + roomColliders[i].size.x) > dMaxX)
                        {
                            dMaxX = Mathf.RoundToInt(roomColliders[i].transform.position.x + roomColliders[i].size.x);
                        }
                        if ((roomColliders[i].transform.position.y + roomColliders[i].size.y) > dMaxY)
                        {
                            dMaxY = Mathf.RoundToInt(roomColliders[i].transform.position.y + roomColliders[i].size.y);
                        }
                    }
                }

                // The +2 adds one empty column on each side so walls can surround the rooms; tiles
                // are written at x + 1 and y + 1 for the same reason.
                xSize = dMaxX - dMinX + 2; //Account for at least one wall at the sides of the dungeon grid
                ySize = dMaxY - dMinY + 2;

                Debug.Log("XSize:" + xSize);
                Debug.Log("YSize:" + ySize);

                // If no room touched a hallway the sentinels leave sizes negative, and the level
                // is retried on the next frame.
                if (xSize < 0 || ySize < 0)
                {
                    yield return null;
                    continue;
                }

                levelGrid = new TileType[xSize, ySize];
                interactablesGrid = new DamageableTypes[xSize, ySize];

                // These GameManager grids must be reallocated here each attempt so their size
                // matches levelGrid before BuildDijkstra runs.
                GameManager.instance.lightmap = new float[xSize, ySize];
                GameManager.instance.visitedTiles = new bool[xSize, ySize];

                GameManager.instance.dijkstraPlayer = new int[xSize, ySize];
                GameManager.instance.dijkstraAutoExplorePlayer = new int[xSize, ySize];
                GameManager.instance.dijkstraVisitedTiles = new bool[xSize, ySize];

                GameManager.instance.itemsOnBoard = new int[xSize, ySize]; //Used to keep track of the types of items on board to make sure a player doesn't get duplicated ones
                for (int i = 0; i < xSize; i++)
                {
                    for (int j = 0; j < ySize; j++)
                    {
                        // -1 marks a tile with no item.
                        GameManager.instance.itemsOnBoard[i, j] = -1;
                    }
                }

                //Set the specific room tiles
                for (int j = 0; j < connectedRooms.Count; j++)
                {
                    int currentConnectedRoomIndex = connectedRooms[j];
                    Room currentRoom = roomList[currentConnectedRoomIndex];

                    int localRoomX = Mathf.RoundToInt(currentRoom.position.x) - dMinX;
                    int localRoomY = Mathf.RoundToInt(currentRoom.position.y) - dMinY;

                    bool mainRoom = mainRoomIDs.Contains(currentConnectedRoomIndex);

                    for (int x = localRoomX; x < localRoomX + currentRoom.width; x++)
                    {
                        for (int y = localRoomY; y < localRoomY + currentRoom.breadth; y++)
                        {
                            if (mainRoom)
                            {
                                levelGrid[x + 1, y + 1] = TileType.MainRoom; //Account for at least one wall surrounding the level grid
                            }
                            else
                            {
                                levelGrid[x + 1, y + 1] = TileType.HallwayRoom; //Account for at least one wall surrounding the level grid
                            }
                        }
                    }
                }

                //Subtract the index of the level grid from the colliders to translate it from world position to grid position
                //Floor the modifications as we are dealing with whole numbers and when converting from world to grid, we take the ceiling to ensure no instance in which grid position < world position
                int xEntrance = Mathf.FloorToInt(roomList[entranceRoomIndex].position.x) - dMinX + Mathf.FloorToInt(roomList[entranceRoomIndex].width * 0.5f);
                int yEntrance = Mathf.FloorToInt(roomList[entranceRoomIndex].position.y) - dMinY + Mathf.FloorToInt(roomList[entranceRoomIndex].breadth * 0.5f);

                // An entrance room that lost its hallway can fall outside the grid; the attempt is
                // then discarded.
                if (xEntrance > -1 && xEntrance < xSize && yEntrance > -1 && yEntrance < ySize)
                {
                    levelGrid[xEntrance, yEntrance] = TileType.Entrance;
                    entranceCoord = new Coord(xEntrance, yEntrance);

                    startRoomMinX = Mathf.FloorToInt(roomList[entranceRoomIndex].position.x) - dMinX;
                    startRoomMinY = Mathf.FloorToInt(roomList[entranceRoomIndex].position.y) - dMinY;
                    startRoomMaxX = startRoomMinX + roomList[entranceRoomIndex].width;
                    startRoomMaxY = startRoomMinY + roomList[entranceRoomIndex].breadth;
                }
                else
                {
                    //width of level grid too small lus a really small size for the sake of Unity not being able to instantiate new 2d array with 0s in one of the dimensions
                    yield return null;
                    continue;
                }

                for (int i = 0; i < hallwayColliders.Count; i++)
                {
                    int localHallwayX = Mathf.RoundToInt(hallwayColliders[i].transform.position.x) - dMinX;
                    int localHallwayY = Mathf.RoundToInt(hallwayColliders[i].transform.position.y) - dMinY;

                    for (int x = localHallwayX; x < localHallwayX + Mathf.RoundToInt(hallwayColliders[i].size.x); x++)
                    {
                        for (int y = localHallwayY; y < localHallwayY + Mathf.RoundToInt(hallwayColliders[i].size.y); y++)
                        {
                            // Hallways only fill empty tiles so room tiles keep their type where
                            // the two overlap.
                            if (levelGrid[x + 1, y + 1] == TileType.Empty) //Account for at least one wall surrounding the level grid
                            {
                                levelGrid[x + 1, y + 1] = TileType.Hallway;
                            }
                        }
                    }
                }

                //Second pass for adding obstacles in between the rooms excluding hallways
                for (int j = 0; j < connectedRooms.Count; j++)
                {
                    int currentConnectedRoomIndex = connectedRooms[j];
                    Room currentRoom = roomList[currentConnectedRoomIndex];

                    int localRoomX = Mathf.RoundToInt(currentRoom.position.x) - dMinX;
                    int localRoomY = Mathf.RoundToInt(currentRoom.position.y) - dMinY;

                    //We assume that the entrances in a room are the midpoints in each room so that we can place tiltes on the borders of the tiles since we don't want tiles on the borders of the tiles but where tiles are empty around them
                    int entranceX = Mathf.FloorToInt(currentRoom.width * 0.5f);
                    int entranceY = Mathf.FloorToInt(currentRoom.breadth * 0.5f);

                    bool mainRoom = mainRoomIDs.Contains(currentConnectedRoomIndex);

                    //Keep track of protected tiles so that tiles don't occupy tiles that are spaces for entry and exit
                    List<Coord> protectedTiles = new List<Coord>();
                    // The midpoint is protected only when the room is not 1 by 1;
                    // protectedTiles[0] later seeds the flood fill, so rooms with no protected
                    // tile get no obstacles.
                    if (entranceX != 0 || entranceY != 0)
                    {
                        //Because of the way the grid works, it starts with 1 column and row on the left and at the bottom of the grid
                        //Protect midpoints of each room in the local coordinate space of the rooms
                        protectedTiles.Add(new Coord(entranceX, entranceY));
                    }

                    //Find the protected route tiles
                    for (int x = localRoomX; x < localRoomX + currentRoom.width; x++)
                    {
                        for (int y = localRoomY; y < localRoomY + currentRoom.breadth; y++)
                        {
                            if (mainRoom)
                            {
                                // The entrance is stored without the +1 offset, so this check at x
                                // + 1 may not see it; the midpoint added above is what protects
                                // it.
                                if (levelGrid[x + 1, y + 1] == TileType.Entrance || levelGrid[x + 1, y + 1] == TileType.Exit)
                                {
                                    Coord c = new Coord(x - localRoomX, y - localRoomY);
                                    if (protectedTiles.Contains(c) == false)
                                    {
                                        protectedTiles.Add(c);
                                    }
                                    continue; //Don't consider possibility of protected routes for other surrounding tiles
                                }
                            }

                            //In case we include walls, the +1 and -1 modifications account for them and supply the correct coordinates
                            for (int neighbourX = -1; neighbourX <= 1; neighbourX++)
                            {
                                for (int neighbourY = -1; neighbourY <= 1; neighbourY++)
                                {
                                    //Only evaluate the neigbouring tile to the left/right or above/below the current tile, not diagonals
                                    if ((neighbourX * neighbourX) != (neighbourY * neighbourY))
                                    {
                                        int currentNeigbourX = (x + neighbourX);
                                        int currentNeigbourY = (y + neighbourY);

                                        if (levelGrid[currentNeigbourX + 1, currentNeigbourY + 1] == TileType.Hallway)
                                        {
                                            Coord c = new Coord(x - localRoomX, y - localRoomY);

                                            if (!protectedTiles.Contains(c))
                                            {
                                                protectedTiles.Add(c);
                                            }

                                            // Setting neighbourX to 2 and breaking leaves both
                                            // loops, since one protecting neighbour is enough.
                                            neighbourX = 2;
                                            break;
                                        }
                                        //If neighbour tile is not within the current room, check if it belongs to an adjoining room of the other kind
                                        else if (currentNeigbourX >= localRoomX + currentRoom.width || currentNeigbourY >= localRoomY + currentRoom.breadth || currentNeigbourX < localRoomX || currentNeigbourY < localRoomY)
                                        {
                                            if (levelGrid[currentNeigbourX + 1, currentNeigbourY + 1] == (mainRoom ? TileType.HallwayRoom : TileType.MainRoom))
                                            {
                                                Coord c = new Coord(x - localRoomX, y - localRoomY);

                                                if (!protectedTiles.Contains(c))
                                                {
                                                    protectedTiles.Add(c);
                                                }

                                                neighbourX = 2;
                                                break;
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }

                    //Find the obstacle locations and exclude the protected tiles
                    bool[,] rmObstacleLocations = FindObstaclePositions(currentRoom.width, currentRoom.breadth, protectedTiles);

                    //Place the obstacles in the dungeon grid
                    for (int x = localRoomX; x < localRoomX + currentRoom.width; x++)
                    {
                        for (int y = localRoomY; y < localRoomY + currentRoom.breadth; y++)
                        {
                            //Account for the offset of a single unit row and column of walls on the level grid
                            if (rmObstacleLocations[x - localRoomX, y - localRoomY] == true)
                            {
                                levelGrid[x + 1, y + 1] = (mainRoom ? TileType.MainRoomObstacle : TileType.HallwayRoomObstacle);
                            }
                        }
                    }
                }

                // Yielding spreads generation over frames; collider removal follows so physics no
                // longer holds them.
                yield return null;
                //Clear up colliders
                for (int i = roomColliders.Count - 1; i > -1; i--)
                {
                    // Destroy is deferred and works only in play mode; DestroyImmediate is used
                    // when running in the editor.
                    if (Application.isPlaying)
                    {
                        Destroy(roomColliders[i].gameObject);
                    }
                    else
                    {
                        DestroyImmediate(roomColliders[i].gameObject);
                    }
                }

                for (int i = hallwayColliders.Count - 1; i > -1; i--)
                {
                    if (Application.isPlaying)
                    {
                        Destroy(hallwayColliders[i].gameObject);
                    }
                    else
                    {
                        DestroyImmediate(hallwayColliders[i].gameObject);
                    }
                }

                // Distances from the entrance pick the exit; unreachable tiles are taken to be
                // 100000 or more.
                GameManager.instance.BuildDijkstra(true, new Coord[] { entranceCoord }); //Build dijkstra map

                yield return null;
                //Set exits based on distances in the dijkstra map
                int maxDLength = int.MinValue + 1; //Maintain a record of the room that is farthest from the entrance
                Coord exitCoord = new Coord(-1, -1);
                bool foundExitTile = false;
                for (int i = 0; i < connectedRooms.Count; i++)
                {
                    //Exclude the chosen entrance room
                    if (connectedRooms[i] != entranceRoomIndex)
                    {
                        // Exit positions use RoundToInt where the entrance used FloorToInt; they
                        // agree because room positions are already whole numbers.
                        int xExit = Mathf.RoundToInt(roomList[connectedRooms[i]].position.x) - dMinX + Mathf.FloorToInt(roomList[connectedRooms[i]].width * 0.5f);
                        int yExit = Mathf.RoundToInt(roomList[connectedRooms[i]].position.y) - dMinY + Mathf.FloorToInt(roomList[connectedRooms[i]].breadth * 0.5f);

                        if (xExit > -1 && xExit < xSize && yExit > -1 && yExit < ySize)
                        {
                            int dLength = GameManager.instance.dijkstraPlayer[xExit, yExit];

                            // Rooms not reachable from the entrance are skipped as exits.
                            if (dLength < GameManager.DMAX)
                            {
                                if (dLength > maxDLength)
                                {
                                    maxDLength = dLength;

                                    exitCoord.x = xExit;
                                    exitCoord.y = yExit;

                                    foundExitTile = true;
                                }
                            }
                        }
                        else
                        {
                            yield return null;
                            foundExitTile = false;
                            // Setting i past the end ends the loop, and the attempt is retried.
                            i = connectedRooms.Count + 1;
                        }
                    }
                }

                // No reachable exit means the whole level is generated again with a new seed.
                if (foundExitTile == false)
                {
                    continue;
                }

                levelGrid[exitCoord.x, exitCoord.y] = TileType.Exit;

                generatedDungeon = true;
            }

            //Draw the dungeon
            StartCoroutine(DrawLevel());
        }

        /// <summary>
        /// Builds a one-tile-wide box from the floored lower corner; from (2.5, 3) to (2.5, 7)
        /// gives x 2, y 3, size 1 by 5.
        /// </summary>
        private BoxCollider2D CreateHallways(float aX, float aY, float bX, float bY)
        {
            GameObject hallwayObject = new GameObject("Hallway");
            BoxCollider2D hallwayCollider = hallwayObject.AddComponent<BoxCollider2D>();

            float lowestX = (aX < bX) ? Mathf.FloorToInt(aX) : Mathf.FloorToInt(bX); //We take the floor as the room local coordinate system needs whole numbers only
            float lowestY = (aY < bY) ? Mathf.FloorToInt(aY) : Mathf.FloorToInt(bY);

            // The +1 makes the box include both end tiles.
            float xBounds = Mathf.FloorToInt((aX < bX) ? bX : aX) - lowestX + 1; //Add one unit to fill in the entire hallway chunk
            float yBounds = Mathf.FloorToInt((aY < bY) ? bY : aY) - lowestY + 1;

            // Offset of half the size puts the box's corner at the transform position, matching
            // room colliders.
            hallwayCollider.offset = new Vector2(xBounds * 0.5f, yBounds * 0.5f);
            hallwayCollider.size = new Vector2(xBounds, yBounds);
            hallwayObject.transform.position = new Vector3(lowestX, lowestY, 0);
            hallwayObject.transform.parent = dungeonParent;

            return hallwayCollider;
        }

        //Clean up existing level on Unity
        private void ClearLevel()
        {
            if (dungeonParent != null)
            {
                for (int i = dungeonParent.childCount - 1; i > -1; i--)
                {
                    if (Application.isPlaying)
                    {
                        Destroy(dungeonParent.GetChild(i).gameObject);
                    }
                    else
                    {
                        DestroyImmediate(dungeonParent.GetChild(i).gameObject);
                    }
                }
            }
        }

        private IEnumerator DrawLevel()
        {
            // A new holder is made every draw; ClearLevel only empties the holder it still
            // references.
            dungeonParent = new GameObject("Dungeon_Holder").transform;
            dungeonParent.position = Vector3.zero;

            //List of walls to add the rest of the missing colliders
            List<Coord> wallCoords = new List<Coord>();

            //List to add unoccupied coordinates for placement of enemies and destructables
            List<Coord> unOccupiedCoords = new List<Coord>();

            //First pass to add floor and entrance tiles
            for (int x = 0; x < xSize; x++)
            {
                for (int y = 0; y < ySize; y++)
                {
                    //Calculate position in world space based off dimension
                    Vector3 pos;
                    if (!is3D)
                    {
                        pos = new Vector3(tilesize_InWorldUnits * x, tilesize_InWorldUnits * y, 0);
                    }
                    else
                    {
                        pos = new Vector3(tilesize_InWorldUnits * x, 0, tilesize_InWorldUnits * y);
                    }

                    //Spawn all the neccessary tiles through randomness to obtain variety in the dungeon
                    if (levelGrid[x, y] != TileType.Empty)
                    {
                        // Entrance and exit get a floor tile only when the matching flag is set,
                        // below.
                        if (levelGrid[x, y] != TileType.Entrance && levelGrid[x, y] != TileType.Exit)
                        {
                            TileDefinitions tile = Utility.GetRandomTile(dungeonTheme.floorTiles); //Get the associated data with a random tile from the dungeon theme tile pool

                            GameObject floorTile = Instantiate(tile.tilePrefab);
                            floorTile.transform.position = pos + tile.offset; //Spawn at the calculated world position once we generate the dungeong grid
                            floorTile.transform.parent = dungeonParent;

                            floorTile.GetComponent<TileObject>().gridPosition = new Coord(x, y);
                        }

                        if (levelGrid[x, y] == TileType.Entrance)
                        {
                            GameObject entranceTile = Instantiate(dungeonTheme.entranceTile.tilePrefab); //Get the associated prefab from the dungeon theme

                            entranceTile.transform.position = pos + dungeonTheme.entranceTile.offset;
                            entranceTile.transform.parent = dungeonParent;

                            entranceTile.GetComponent<TileObject>().gridPosition = new Coord(x, y);

                            //Also generate a floor below every entrance tile to create a base
                            if (spawnFloorUnderEntrance)
                            {
                                TileDefinitions tile = Utility.GetRandomTile(dungeonTheme.floorTiles); //Get the associated data with a random tile from the dungeon theme tile pool

                                GameObject floorTile = Instantiate(tile.tilePrefab);

                                floorTile.transform.position = pos + tile.offset;
                                floorTile.transform.parent = dungeonParent;

                                floorTile.GetComponent<TileObject>().gridPosition = new Coord(x, y);
                            }

                            GameManager.instance.player.transform.position = pos + playerOffset;
                            GameManager.instance.player.GetComponent<TileObject>().gridPosition = new Coord(x, y);
                            interactablesGrid[x, y] = DamageableTypes.PLAYER;

                            //Also reenable the player
                            Player playerScript = GameManager.instance.player.GetComponent<Player>();
                            playerScript.enabled = true; //Need to enable of disable to trigger scaling animations for portals
                            playerScript.boxCollider3D.enabled = true;
                            playerScript.exitFound = false;

                            //Set the camera to follow only the player at this moment
                            GameManager.instance.cameraFollowScript = Camera.main.GetComponent<CameraFollow>();
                            GameManager.instance.cameraFollowScript.SetTarget(GameManager.instance.player.transform);
                        }
                        else if (levelGrid[x, y] == TileType.Exit)
                        {
                            GameObject exitTile = Instantiate(dungeonTheme.exitTile.tilePrefab); //Get the associated prefab from the dungeon theme

                            exitTile.transform.position = pos + dungeonTheme.exitTile.offset;
                            exitTile.transform.parent = dungeonParent;

                            exitTile.GetComponent<TileObject>().gridPosition = new Coord(x, y);

                            //Also generate a floor below every exit tile to create a base
                            if (spawnFloorUnderExit)
                            {
                                TileDefinitions tile = Utility.GetRandomTile(dungeonTheme.floorTiles); //Get the associated data with a random tile from the dungeon theme tile pool

                                GameObject floorTile = Instantiate(tile.tilePrefab);

                                floorTile.transform.position = pos + tile.offset;
                                floorTile.transform.parent = dungeonParent;

                                floorTile.GetComponent<TileObject>().gridPosition = new Coord(x, y);
                            }
                        }
                        else if (levelGrid[x, y] == TileType.HallwayRoomObstacle || levelGrid[x, y] == TileType.MainRoomObstacle)
                        {
                            // Each obstacle independently becomes destructible with this chance,
                            // so the ratio varies per level.
                            if (Random.value < temporaryObstaclePercent)
                            {
                                TileDefinitions data = Utility.GetRandomTile(dungeonTheme.temporaryObstacleTiles); //Get the associated data with a random tile from the dungeon theme tile pool
                                GameObject dTile = Instantiate(data.tilePrefab);

                                //Calculate the coordinates of the obstacle tiles, accounting for an extra row and column of walls
                                dTile.transform.position = pos + data.offset;
                                dTile.transform.parent = dungeonParent;

                                interactablesGrid[x, y] = DamageableTypes.DESTRUCTABLE_OBJECT;

                                dTile.GetComponent<TileObject>().gridPosition = new Coord(x, y);
                            }
                            else
                            {
                                TileDefinitions data = Utility.GetRandomTile(dungeonTheme.permanentObstacleTiles); //Get the associated data with a random tile from the dungeon theme tile pool
                                GameObject pTile = Instantiate(data.tilePrefab);

                                //Calculate the coordinates of the obstacle tiles, accounting for an extra row and column of walls
                                //Note that the floor obstacles coordinate grid has to be shifted by 1 to account for the wall boundaries
                                pTile.transform.position = pos + data.offset;
                                pTile.transform.parent = dungeonParent;

                                // Only permanent obstacles change the tile type; destructible ones
                                // keep their obstacle type and are tracked in interactablesGrid.
                                levelGrid[x, y] = TileType.PermanentObstacle;

                                pTile.GetComponent<TileObject>().gridPosition = new Coord(x, y);
                            }
                        }
                        else //Mark up positions that can accomodate enemies and destructible objects if all other checks aren't met
                        {
                            unOccupiedCoords.Add(new Coord(x, y));
                        }
                    }
                    else //Check the surrounding tiles of each empty tile to set it as a wall
                    {
                        // An empty tile with any non-empty neighbour, diagonals included, becomes
                        // a wall.
                        for (int neighbourX = -1; neighbourX <= 1; neighbourX++)
                        {
                            for (int neighbourY = -1; neighbourY <= 1; neighbourY++)
                            {
                                int currentNeigbourX = (x + neighbourX);
                                int currentNeigbourY = (y + neighbourY);

                                if (currentNeigbourX > -1 && currentNeigbourY > -1 && currentNeigbourX < xSize && currentNeigbourY < ySize && levelGrid[currentNeigbourX, currentNeigbourY] != TileType.Empty)
                                {
                                    //Generate the wall
                                    TileDefinitions wallTile = Utility.GetRandomTile(dungeonTheme.wallTiles); //Get the associated data with a random tile from the dungeon theme tile pool
                                    GameObject wTile = Instantiate(wallTile.tilePrefab, pos + wallTile.offset, Quaternion.identity);
                                    wTile.transform.parent = dungeonParent;

                                    //Add wall coordinates for setting the tiles of the dungeon grid
                                    //Note that the floor obstacles coordinate grid has to be shifted by 1 to account for the wall boundaries
                                    wallCoords.Add(new Coord(x, y));

                                    //Store the grid coordinates with the instantiated object
                                    wTile.GetComponent<TileObject>().gridPosition = new Coord(x, y);

                                    //We also want to spawn a floor under the walls
                                    if (spawnFloorUnderWalls)
                                    {
                                        TileDefinitions floorTile = Utility.GetRandomTile(dungeonTheme.floorTiles); //Get the associated data with a random tile from the dungeon theme tile pool

                                        GameObject fTile = Instantiate(floorTile.tilePrefab);
                                        fTile.transform.position = pos + floorTile.offset; //Position at the same location as walls, except at a level lower, where wall height = tilesize = height of wall prefab
                                        fTile.transform.parent = dungeonParent;

                                        fTile.GetComponent<TileObject>().gridPosition = new Coord(x, y);
                                    }

                                    //Break out of inner for loop
                                    neighbourY = 2;

                                    //Break out of the outer for loop
                                    neighbourX = 2;
                                    break;
                                }
                            }
                        }                        
                    }
                }
            }

            yield return null;
            //Set up walls once we traverse over the whole level
            for (int i = 0; i < wallCoords.Count; i++)
            {
                Coord wall = wallCoords[i];
                levelGrid[wall.x, wall.y] = TileType.Wall;
            }

            //Generate all visual tiles in the scene
            //Randomize tile positions in an array
            Queue<Coord> unOccupiedCoordsQueue = new Queue<Coord>(Utility.ShuffleArray(unOccupiedCoords.ToArray(), Random.Range(System.Int32.MinValue + 1, System.Int32.MaxValue)));

            yield return null;

            //We just randomly spawn enemies in the dungeon which doesn't depend on the size
            int numberOfEnemies = Random.Range(3, 6) + ((GameManager.instance.level) % 5);
            
            Debug.Log("Level:" + GameManager.instance.level);

            //set boss level
            if (IsBossLevel())
            {
                numberOfEnemies = 1;
                GameManager.instance.numberOfBossesAlive = 1;
            }

            Debug.Log("Number of Enemies to Spawn:" + numberOfEnemies);

            //spawn enemies
            for (int i = 0; i < numberOfEnemies; i++)
            {
                if (unOccupiedCoordsQueue.Count > 0)
                {
                    Coord p = unOccupiedCoordsQueue.Dequeue();

                    //Don't spawn an enemy at the entrance
                    if (p.x < startRoomMinX || p.x > startRoomMaxX || p.y < startRoomMinY || p.y > startRoomMaxY)
                    {
                        GameObject enemy = Instantiate(GameManager.instance.enemyManagerScript.GetEnemyPrefab(GameManager.instance.level)); //Instantiate the prefab
                        enemy.transform.position = new Vector3(p.x * tilesize_InWorldUnits, 0, p.y * tilesize_InWorldUnits) + enemyOffset; //Position within world
                        enemy.transform.parent = dungeonParent; //Make it a child of the object containing all items in the dungeon

                        Enemy enemyScript = enemy.GetComponent<Enemy>();
                        enemyScript.enemyIndex = GameManager.instance.numberOfEnemiesSpawned;
                        GameManager.instance.numberOfEnemiesSpawned++;

                        enemyScript.gridPosition = new Coord(p.x, p.y); //Set its grid coordinates
                        interactablesGrid[p.x, p.y] = DamageableTypes.ENEMY; //Set the interactable grid value at the grid position of the enemy

                        if (IsBossLevel())
                        {
                            // The multiplier is level / 5 floored: level 10 doubles health and
                            // accuracy, level 5 keeps them.
                            enemyScript.maxHealth *= Mathf.FloorToInt(GameManager.instance.level / 5f);
                            enemyScript.health = enemyScript.maxHealth;
                            enemyScript.accuracy *= Mathf.FloorToInt(GameManager.instance.level / 5f);
                        }
                    }
                    else
                    {
                        unOccupiedCoordsQueue.Enqueue(p); //If we fail position checks, put the queue of available coordinates to access later
                        i--; //and try again with the next coordinate
                    }
                }
            }

            //spawn items
            int nItems = 10;

            //Randomly increase the number of items to spawn
            while (Random.value < 0.3f)
            {
                nItems++;

                if (nItems >= 20)
                {
                    break;
                }
            }

            //Don't span items on boss levels
            if (!IsBossLevel())
            {
                //Spawn base number of items
                for (int i = 0; i < nItems; i++)
                {
                    ItemManager.ItemTypes itemType = (ItemManager.ItemTypes)Utility.RandomChance(GameManager.instance.itemManagerScript.categoryProb); //Get the type of the item from the categoryProb array

                    // Dequeue throws when the queue is empty, so this assumes enough free tiles
                    // for all items.
                    Coord p = unOccupiedCoordsQueue.Dequeue();

                    GameObject container = Instantiate(itemContainerPrefab);
                    container.transform.position = new Vector3(p.x * tilesize_InWorldUnits, 0, p.y * tilesize_InWorldUnits) + (itemOffset * 2.0f);
                    container.transform.parent = dungeonParent;

                    Item itemToSpawn = GameManager.instance.itemManagerScript.GetRandomItem(itemType);

                    GameObject item = Instantiate(itemToSpawn.itemPrefab);
                    item.transform.parent = container.transform;
                    item.transform.localPosition = itemOffset;

                    TileObject tileData = container.GetComponent<TileObject>();
                    tileData.gridPosition = new Coord(p.x, p.y);

                    item.AddComponent<Sine>();

                    ItemInteractable itemInteractableScript = item.transform.GetChild(0).gameObject.AddComponent<ItemInteractable>(); //Add an item interactable for the items for interaction
                    itemInteractableScript.item = itemToSpawn;
                    itemInteractableScript.gridPosition = p;
                }

                //Special Items

                //Spawn a potion of strength
                if (Random.value <= 0.5f)
                {
                    Coord p = unOccupiedCoordsQueue.Dequeue();

                    GameObject container = Instantiate(itemContainerPrefab);
                    container.transform.position = new Vector3(p.x * tilesize_InWorldUnits, 0, p.y * tilesize_InWorldUnits) + (itemOffset * 2.0f);
                    container.transform.parent = dungeonParent;

                    //Findd the correct prefab to spawn from the special items
                    Item itemToSpawn = potionOfStrength;

                    GameObject item = Instantiate(itemToSpawn.itemPrefab);
                    item.transform.parent = container.transform;
                    item.transform.localPosition = itemOffset;

                    TileObject tileData = container.GetComponent<TileObject>();
                    tileData.gridPosition = new Coord(p.x, p.y);

                    item.AddComponent<Sine>();

                    ItemInteractable itemInteractableScript = item.transform.GetChild(0).gameObject.AddComponent<ItemInteractable>(); //Add an item interactable for the items for interaction
                    itemInteractableScript.item = itemToSpawn;
                    itemInteractableScript.gridPosition = p;
                }

                //Spawn a scroll of upgrade
                if (Random.value <= (Random.Range(8, 13) / 25.0f))
                {
                    Coord p = unOccupiedCoordsQueue.Dequeue();

                    GameObject container = Instantiate(itemContainerPrefab);
                    container.transform.position = new Vector3(p.x * tilesize_InWorldUnits, 0, p.y * tilesize_InWorldUnits) + (itemOffset * 2.0f);
                    container.transform.parent = dungeonParent;

                    Item itemToSpawn = scrollOfUpgrade;

                    GameObject item = Instantiate(itemToSpawn.itemPrefab);
                    item.transform.parent = container.transform;
                    item.transform.localPosition = itemOffset;

                    TileObject tileData = container.GetComponent<TileObject>();
                    tileData.gridPosition = new Coord(p.x, p.y);

                    item.AddComponent<Sine>();

                    ItemInteractable itemInteractableScript = item.transform.GetChild(0).gameObject.AddComponent<ItemInteractable>(); //Add an item interactable for the items for interaction
                    itemInteractableScript.item = itemToSpawn;
                    itemInteractableScript.gridPosition = p;
                }
            }

            // Waits out whatever remains of the level start delay measured from levelInitTime.
            float levelInitTimeRemaining = GameManager.instance.levelInitDelay - (Time.realtimeSinceStartup - GameManager.instance.levelInitTime);

            if (levelInitTimeRemaining <= 0.0f)
            {
                yield return null;
            }
            else
            {
                yield return new WaitForSeconds(levelInitTimeRemaining);
            }
  
            GameManager.instance.UpdateFOV(Player.instance.gridPosition.x, Player.instance.gridPosition.y); //Wait a bit to make sure player is in the right position for initial FOV

            StartCoroutine(GameManager.instance.uiManagerScript.SetupMinimap());
        }

        private bool[,] FindObstaclePositions(int roomSizeX, int roomSizeY, List<Coord> protectedTiles)
        {
            bool[,] obstacleCoords = new bool[roomSizeX, roomSizeY]; //Stores coordinates of tiles that should be obstacles

            //If no protected tiles are passed, the bfs will be catastrophically hard to know which obstacles to omit or not so we just forcefully abstain from spawning obstacles
            if (protectedTiles.Count > 0)
            {
                int obstacleCount = 0;
                Coord startingTile = protectedTiles[0];
                // Truncates: a 5 by 5 room at 0.5 targets 12 obstacles.
                int targetObstacleCount = (int)(roomSizeX * roomSizeY * obstaclePercent);
                List<Coord> allCenterTileCoords = new List<Coord>();

                for (int i = 0; i < roomSizeX; i++)
                {
                    for (int j = 0; j < roomSizeY; j++)
                    {
                        allCenterTileCoords.Add(new Coord(i, j));
                    }
                }

                shuffledTileCoords = new Queue<Coord>(Utility.ShuffleArray(allCenterTileCoords.ToArray(), Random.Range(0, 10000)));

                // Rejected picks still use up a turn, so fewer obstacles than the target may end
                // up placed.
                for (int i = 0; i < targetObstacleCount; i++)
                {
                    Coord randomCoord = GetRandomCoord();
                    obstacleCoords[randomCoord.x, randomCoord.y] = true;
                    obstacleCount++;

                    //Only accept a spawning a tile as an obstacle if the tile is not a protected tile, exit tile from the start, and after spawning (if successful), the map is still accessible
                    if (!protectedTiles.Contains(randomCoord) && randomCoord != startingTile && MapIsFullyAccessible(obstacleCoords, obstacleCount, startingTile, roomSizeX, roomSizeY))
                    {
                        continue; //Just do nothing in this case as an obstacle has already been marked
                    }
                    else //If we fail a check, unmark the obstacle to false, not a distructible tile
                    {
                        obstacleCoords[randomCoord.x, randomCoord.y] = false;
                        obstacleCount--;
                    }
                }
            }

            return obstacleCoords;
        }

        //CA's closed door analogy to detect unreachable tiles (Room bounds = area, count blocks in BFS search tree)
        private bool MapIsFullyAccessible(bool[,] obstacleMap, int currentObstacleCount, Coord startTile, int roomSizeX, int roomSizeY)
        {
            // A fresh flag grid each call keeps earlier fills from marking tiles visited.
            mapFlags = new bool[roomSizeX, roomSizeY]; //Reset the flags again for the new room generation

            Queue<Coord> queue = new Queue<Coord>();
            queue.Enqueue(startTile);
            mapFlags[startTile.x, startTile.y] = true;

            int count = 1; //Start counter here, initialized to the base position (counting as the first accesssible tile)

            int dequeuedCount = 0;
            // The fill dequeues at most 100 tiles; in rooms with more open tiles the count falls
            // short and the obstacle is refused.
            while (queue.Count > 0 && dequeuedCount < 100)
            {
                dequeuedCount++;

                Coord tile = queue.Dequeue();

                for (int i = -1; i <= 1; i++)
                {
                    for (int j = -1; j <= 1; j++)
                    {
                        int neighbourX = tile.x + i; //Stores temp values for calculating 4-way neighbours rather than directly modifying the queue coordinates which will introduce error in the calculations for obstacle coordinates
                        int neighbourY = tile.y + j;

                        //Only check for 4-way neighbours, exclude diagonal neighbours through checking for inequality between the modifications
                        //Also ensure that we stay within map boundaries
                        if (i * i != j * j && neighbourX >= 0 && neighbourX < roomSizeX && neighbourY >= 0 && neighbourY < roomSizeY)
                        {
                            if (mapFlags[neighbourX, neighbourY] == false && obstacleMap[neighbourX, neighbourY] == false)
                            {
                                //Mark the tile as visited
                                mapFlags[neighbourX, neighbourY] = true;
                                queue.Enqueue(new Coord(neighbourX, neighbourY)); //Enqueue the valid neccessary tiles once we are done (Breadth-first aspect)
                                count++;
                            }

                            //Note: We don't need to do anything in the case a neigbour tile is also an obstacle    
                        }
                    }
                }
            }

            // The room is fully reachable only if every non-obstacle tile was reached; a 4 by 4
            // room with 3 obstacles needs 13.
            int targetAccessibleTileCount = (roomSizeX * roomSizeY) - currentObstacleCount; //Account for the tiles abstained from obstacle placement to determine the maximum theoretical number of accesible tiles

            //If the empty tiles which were marked as visited is equal to that of what we expect via the number of maximum theoretical tiles, the map is accessible
            return targetAccessibleTileCount == count;
        }

        //Get a random coordinate from the queue of shuffled spawn locations to construct an obstacle
        private Coord GetRandomCoord()
        {
            // The coordinate goes back to the end of the queue, so picks cycle through the
            // shuffled order and repeat after all tiles are used.
            Coord r = shuffledTileCoords.Dequeue();
            shuffledTileCoords.Enqueue(r);
            return r;
        }

        public void SetupScene(int level)
        {
            StartCoroutine(GenerateLevel());
        }

        public bool IsBossLevel()
        {
            // Level 0 also counts as a boss level, since 0 mod 5 is 0.
            return (GameManager.instance.level) % 5 == 0;
        }
    }
}
