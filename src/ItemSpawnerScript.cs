using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// 
/// Spawns items periodically on a free spot that can be reached from the leader's
/// position within a small area around it.
/// 
/// </summary>
public class ItemSpawnerScript : SingletonNode<ItemSpawnerScript>
{
    /// <summary>
    /// SpawnItem only ever picks index 0 or 1, so this needs at least two entries, and each name
    /// must be a key known to the pooling manager.
    /// </summary>
    public GameObject[] spawnableItems; /// Which items can potentially be spawned. Could be future power up items
    public float spawnerStartTime;
    public float minTimeUntilNextSpawn;
    public float maxTimeUntilNextSpawn;
    /// <summary>
    /// Static, so it is shared by every spawner instance; OnEnable and OnDisable toggle it.
    /// </summary>
    public static bool isSpawning = false;
    public static float bombSpawnProbability;
    public static float potionSpawnProbability;

    enum Node {
        EMPTY,
        FILLED,
        WALL 
    }
    struct CellCoordinate {
        public int xCoord;
        public int yCoord;

        public CellCoordinate(int x, int y) {
            xCoord = x;
            yCoord = y;
        }
    }
    
    // Variables used for the floodfill algorithm
    static int floodGridSize = 5; // Size of grid to process in flood fill
    /// <summary>
    /// These buffers are shared and reused. floodGrid is fully rewritten by InitializeGrid, the
    /// queue is drained by the fill loop, and validSpawnPoints is cleared before returning, so
    /// nothing carries over between calls.
    /// </summary>
    static Node[] floodGrid = new Node[floodGridSize * floodGridSize];
    static Queue<CellCoordinate> processingQueue = new Queue<CellCoordinate>(floodGridSize * floodGridSize);
    static List<CellCoordinate> validSpawnPoints = new List<CellCoordinate>(floodGridSize * floodGridSize);

    // Disabling and enabling this object will start and stop the item spawning
    void OnEnable() {
        isSpawning = true;
        // The first spawn comes after minTimeUntilNextSpawn seconds. Every later one is scheduled
        // by SpawnItem itself.
        Invoke("SpawnItem", minTimeUntilNextSpawn); //Start the spawner after the specified time
    }

    void OnDisable() {
        isSpawning = false;
        CancelInvoke("SpawnItem"); // Stop spawning when the spawner component is disabled 
    }

    /// Spawns an item in a random spot within the grid. The item can't be spawned on
    /// top of existing entities.
    void SpawnItem() {
        // A pending Invoke can still fire after the spawner is turned off, so this guard drops it.
        if (!enabled || !isSpawning) {
            return; // Don't do anything when disabled
        }

        // After this, the item is entry 0 when the roll is below bombSpawnProbability and entry 1
        // otherwise. With no free spot around the leader no item comes this time.
        CellCoordinate? randomSpawnPoint = FloodFillAlgorithm(); // Experimental

        // Randomly determine what item to spawn
        int itemIndex = (Random.Range(0f, 1f) < bombSpawnProbability) ? 0 : 1;

        // Instantiate the item on the random grid spot
        if (randomSpawnPoint.HasValue) {
            SingletonNode<PoolingManagerScript>.Instance.InstantiatePooledObject(spawnableItems[itemIndex].name,
                PoolingManagerScript.ObjectType.ITEM_OBJECT,
                new Vector2(randomSpawnPoint.Value.xCoord, randomSpawnPoint.Value.yCoord));

            SingletonNode<SoundManager>.Instance.PlayUIClip(SoundManager.UISoundClipEnum.SE_ITEM_POP);
        }
        
        // Invoke this function again after a delay (if spawner is not turned off)
        if (isSpawning) {
            // This is the only place that reschedules, so each call queues at most one further
            // spawn.
            float timeUntilNextSpawn = Random.Range(minTimeUntilNextSpawn, maxTimeUntilNextSpawn);
            Invoke("SpawnItem", timeUntilNextSpawn);
        }
    }

    CellCoordinate? FloodFillAlgorithm() {
        // Get the offset from the top left corner of the board to the center of the leader's position
        int gridCenterX = (int)GamePlay.CurrentLeaderScript.nextGridPoint.x - 1; // HARD code for top left X start pos (processing the grid down right)
        int gridCenterY = -(int)GamePlay.CurrentLeaderScript.nextGridPoint.y - 1; // HARD code for top left Y start pos (processing the grid down right)
        int offsetFromCenter = floodGridSize / 2;

        InitializeGrid(gridCenterX, gridCenterY, offsetFromCenter);
        
        // The starting coordinate is the center of the grid (doesn't matter if overridden)
        int center = offsetFromCenter + (floodGridSize * offsetFromCenter);
        // With size 5 the offset is 2, so center is 2 + 5*2 = 12.
        if (floodGrid[center] == Node.EMPTY) {
            processingQueue.Enqueue(new CellCoordinate(offsetFromCenter, offsetFromCenter));    
        }
        else {
            // Find the first empty spot in the grid if the center is not empty
            for (int i = 0; i < floodGrid.Length; i++) {
                // This wraps from the center to the end and then from index 0, taking the first
                // empty cell in row-major order. That cell may not touch the leader, and the fill
                // then covers only the area connected to it.
                int nextNodeToProcess = (center + i) % floodGrid.Length;
                if (floodGrid[nextNodeToProcess] == Node.EMPTY) {
                    processingQueue.Enqueue(new CellCoordinate(nextNodeToProcess % floodGridSize, nextNodeToProcess / floodGridSize));
                    break;
                }
            }
        }    

        if (processingQueue.Count == 0) {
            Debug.Log("Could not find an empty grid space to spawn item");
            return null;
        }

        while (processingQueue.Count > 0) {
            // Retrieve position from queue
            CellCoordinate currentCoordinate = processingQueue.Dequeue();

            // Retrieve next node to fill
            int nodeIndex = currentCoordinate.xCoord + (floodGridSize * currentCoordinate.yCoord);

            // Skip processing if node is filled or wall
            if (floodGrid[nodeIndex] != Node.EMPTY) {
                // A cell can be enqueued more than once, or filled by a span after being enqueued,
                // because it is only marked FILLED when it is processed. Such repeats are skipped
                // here.
                continue;
            }

            // Mark this as filled.
            floodGrid[nodeIndex] = Node.FILLED;
            // A cell is always marked FILLED before it is added, so the list never holds
            // duplicates and each reachable cell is equally likely to be picked.
            validSpawnPoints.Add(currentCoordinate);

            // Check to see if a valid spawning spot exist top of this node
            int topNodeIndex = nodeIndex - floodGridSize;
            // Vertical moves change the index by a whole row, so a range check on the index is
            // enough here.
            if (topNodeIndex >= 0) {
                // Insert node at the top to the process queue if its empty (e.g. not marked as "FILLED")
                if (floodGrid[topNodeIndex] == Node.EMPTY) {
                    processingQueue.Enqueue(new CellCoordinate(topNodeIndex % floodGridSize, topNodeIndex / floodGridSize));
                }
            }

            // Check to see if a valid spawning spot exist bottom of this node
            int bottomNodeIndex = nodeIndex + floodGridSize;
            if (bottomNodeIndex < floodGrid.Length) {
                // Insert node at the bottom to the process queue if its empty (e.g. not marked as "FILLED")
                if (floodGrid[bottomNodeIndex] == Node.EMPTY) {
                    processingQueue.Enqueue(new CellCoordinate(bottomNodeIndex % floodGridSize, bottomNodeIndex / floodGridSize));
                }
            }

            // Create copies of the current coordinate to modify for processing the left and right side
            CellCoordinate rightSideCoordinate = currentCoordinate;
            CellCoordinate leftSideCoordinate = currentCoordinate;
            // The spans start beside the current node, which is already FILLED.
            rightSideCoordinate.xCoord += 1; // Increment by right
            leftSideCoordinate.xCoord -= 1; // Increment by left

            // Fill to the right of the node
            while (rightSideCoordinate.xCoord  < floodGridSize) {
                // The loop is bounded on xCoord rather than the index, which keeps a span from
                // wrapping into the next row.
                int rightNodeIndex = rightSideCoordinate.xCoord + (floodGridSize * rightSideCoordinate.yCoord);

                // Stop processing if wall is encountered
                if (floodGrid[rightNodeIndex] != Node.EMPTY) {
                    // A span stops at a WALL or at a cell that is already FILLED.
                    break;
                }

                // Mark this node as filled
                floodGrid[rightNodeIndex] = Node.FILLED;
                validSpawnPoints.Add(rightSideCoordinate);

                // Check top and bottom nodes
                // Check to see if a valid spawning spot exist top of this node
                int topRightNodeIndex = rightNodeIndex - floodGridSize;
                if (topRightNodeIndex >= 0) {
                    // Insert node at the top to the process queue if its empty (e.g. not marked as "FILLED")
                    if (floodGrid[topRightNodeIndex] == Node.EMPTY) {
                        processingQueue.Enqueue(new CellCoordinate(topRightNodeIndex % floodGridSize, topRightNodeIndex / floodGridSize));
                    }
                }

                // Check to see if a valid spawning spot exist bottom of this node
                int bottomRightNodeIndex = rightNodeIndex + floodGridSize;
                if (bottomRightNodeIndex < floodGrid.Length) {
                    // Insert node at the bottom to the process queue if its empty (e.g. not marked as "FILLED")
                    if (floodGrid[bottomRightNodeIndex] == Node.EMPTY) {
                        processingQueue.Enqueue(new CellCoordinate(bottomRightNodeIndex % floodGridSize, bottomRightNodeIndex / floodGridSize));
                    }
                }

                rightSideCoordinate.xCoord += 1;
            }
            
            // Fill to the left of the node
            while (leftSideCoordinate.xCoord >= 0) {
                int leftNodeIndex = leftSideCoordinate.xCoord + (floodGridSize * leftSideCoordinate.yCoord);

                // Stop processing if wall is encountered
                if (floodGrid[leftNodeIndex] != Node.EMPTY) {
                    break;
                }

                // Mark this node as filled
                floodGrid[leftNodeIndex] = Node.FILLED;
                validSpawnPoints.Add(leftSideCoordinate);

                // Check top and bottom nodes
                // Check to see if a valid spawning spot exist top of this node
                int topLeftNodeIndex = leftNodeIndex - floodGridSize;
                if (topLeftNodeIndex >= 0) {
                    // Insert node at the top to the process queue if its empty (e.g. not marked as "FILLED")
                    if (floodGrid[topLeftNodeIndex] == Node.EMPTY) {
                        processingQueue.Enqueue(new CellCoordinate(topLeftNodeIndex % floodGridSize, topLeftNodeIndex / floodGridSize));
                    }
                }

                // Check to see if a valid spawning spot exist bottom of this node
                int bottomLeftNodeIndex = leftNodeIndex + floodGridSize;
                if (bottomLeftNodeIndex < floodGrid.Length) {
                    // Insert node at the bottom to the process queue if its empty (e.g. not marked as "FILLED")
                    if (floodGrid[bottomLeftNodeIndex] == Node.EMPTY) {
                        processingQueue.Enqueue(new CellCoordinate(bottomLeftNodeIndex % floodGridSize, bottomLeftNodeIndex / floodGridSize));
                    }
                }

                leftSideCoordinate.xCoord -= 1;
            }
        }

        // Randomly select a cell coordinate
        int randomIndex = Random.Range(0, validSpawnPoints.Count);
        CellCoordinate randomCell = validSpawnPoints[randomIndex];

        // Offset random cell to local to global coordinates in the grid
        randomCell.xCoord += gridCenterX + 1 - offsetFromCenter;
        // These two lines convert local cells back to world positions. With the leader at (5,-4),
        // local (0,0) becomes (3,-2) and the center (2,2) becomes (5,-4), the leader's own cell.
        randomCell.yCoord = -randomCell.yCoord - gridCenterY - 1 + offsetFromCenter;

        // Clear the lists to process next one
        validSpawnPoints.Clear();

        return randomCell;
    }

    void InitializeGrid(int gridCenterX, int gridCenterY, int offsetFromCenter) {
        // For a leader at (5,-4) the top-left is column 2, row 1. A world position is x = column +
        // 1 and y = -row - 1.
        int topLeftX = gridCenterX - offsetFromCenter;
        int topLeftY = gridCenterY - offsetFromCenter;

        int x = 0, y = 0;
        // Translate the game manager grid to Flood Grid.
        // Start from the top left corner of the board position to bottom right
        for (int i = 0; i < floodGrid.Length; i++) {
            // Calculate X and Y positions
            y = topLeftY + (i / floodGridSize);
            x = topLeftX + (i % floodGridSize);

            // Initialize unavailable positions as WALLs, e.g. obstacles, outside the game grid
            if (x > 18 || x < 0 || y > 17 || y < 0) {
                // Only columns 0..18 and rows 0..17 are read from the board. Anything outside
                // becomes WALL, so grid[y, x] is never indexed out of range and the fill stays on
                // the board.
                floodGrid[i] = Node.WALL;
                continue;
            }

            // Initialize other grid as wall or empty
            if (GameManagerScript.grid[y, x].SumObstacleEntities() > 0) {
                floodGrid[i] = Node.WALL; // Make as obstacle if there is a power up box / destructible block
            }
            else {                
                floodGrid[i] = Node.EMPTY; // Otherwise, mark as empty
            }
        }
    }
}
