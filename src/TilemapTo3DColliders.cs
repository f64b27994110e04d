/*
 * Builds 3D box colliders from a 2D tilemap when the scene starts. Each tile that is not banned
 * gets a cube with its renderer removed, sized to one tile and placed at the tile's center.
 * Forcefield tiles go on the "Logic" layer and the rest go on "Ground". Runs of adjacent one-way
 * platform tiles in a row merge into one wide collider with a OneWayPlatform3D and an extra
 * trigger. Lava tiles become "Logic" objects with DeathByLava. Cells taken into a merged platform
 * are recorded so they are not built twice.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.Tilemaps;

public class TilemapTo3DColliders : MonoBehaviour
{
    public Transform player;
    public Tilemap tilemap; // Reference to the Tilemap component
    public Transform parentForColliders; // (Optional) Parent object for organizing colliders in the hierarchy
    public TileBase[] bannedTiles; // List of tiles that shouldn't have colliders
    public TileBase forcefieldTile;
    public TileBase lavaTile;
    public TileBase[] platforms;
    public TileBase[] oneWayPlatforms;
    public float depth = 0.2f;
    public PhysicsMaterial colliderMaterial;

    void Start()
    {
        if (tilemap == null)
        {
            Debug.LogError("Tilemap is not assigned.");
            return;
        }

        // Cells already taken into a merged one-way platform. List.Contains is a linear search and
        // Tuple compares by value.
        List<Tuple<int, int>> seenCoords = new List<Tuple<int, int>>();
        Vector3 cellSize = tilemap.layoutGrid.cellSize;

        BoundsInt bounds = tilemap.cellBounds;
        // Walks x in the outer loop, so merging to the right always reaches a row's cells before
        // the scan does.
        for (int x = bounds.xMin; x < bounds.xMax; x++)
        {
            for (int y = bounds.yMin; y < bounds.yMax; y++)
            {
                if (!seenCoords.Contains(new Tuple<int, int>(x, y)))
                {
                    Vector3Int cellPosition = new Vector3Int(x, y, 0);
                    TileBase tile = tilemap.GetTile(cellPosition);

                    if (tile != null) // Check if there's a tile at this position
                    {
                        // Ignore banned tiles
                        if (bannedTiles.Length == 0 || Array.IndexOf(bannedTiles, tile) == -1)
                        {
                            Vector2 tileScale = tilemap.transform.localScale;
                            // CellToWorld returns the cell's corner, so half a scaled cell is
                            // added to reach its center. Example: cell 1 and scale 2 give an
                            // offset of 1.
                            Vector2 offset = new Vector2((cellSize.x / 2) * tileScale.x, (cellSize.y / 2) * tileScale.y); // Tiles are centered
                            Vector3 colliderPosition = tilemap.CellToWorld(cellPosition) + new Vector3(offset.x, offset.y, 0);

                            // Create a GameObject for the collider
                            GameObject colliderObject = GameObject.CreatePrimitive(PrimitiveType.Cube);
                            BoxCollider boxCollider = colliderObject.GetComponent<BoxCollider>();
                            boxCollider.material = colliderMaterial;
                            colliderObject.name = $"Collider_{x}_{y}";
                            // Every collider sits at z = 0.9 whatever the tilemap's depth, and is
                            // depth units thick.
                            colliderObject.transform.position = new Vector3(colliderPosition.x, colliderPosition.y, 0.9f);
                            colliderObject.transform.localScale = new Vector3(tileScale.x, tileScale.y, depth);

                            // Handle forcefield tiles
                            if (tile == forcefieldTile)
                            {
                                colliderObject.layer = LayerMask.NameToLayer("Logic");
                                // The forcefield's collider ignores contacts with other "Logic"
                                // objects.
                                boxCollider.excludeLayers = 1 << LayerMask.NameToLayer("Logic");
                            }
                            else
                            {
                                colliderObject.layer = LayerMask.NameToLayer("Ground");
                            }

                            // Handle one-way platforms
                            if (oneWayPlatforms.Contains(tile))
                            {
                                // Takes in tiles to the right until the first cell that is not a
                                // one-way platform, including an empty cell.
                                for (int nextPlatformX = x + 1; nextPlatformX < bounds.xMax; nextPlatformX++)
                                {
                                    Vector3Int nextPlatformPos = new Vector3Int(nextPlatformX, y, 0);
                                    TileBase nextPlatform = tilemap.GetTile(nextPlatformPos);
                                    if (!oneWayPlatforms.Contains(nextPlatform))
                                    {
                                        break;
                                    }
                                    seenCoords.Add(new Tuple<int, int>(nextPlatformX, y));
                                    // Each merged tile widens the box by one tile and moves its
                                    // center right by half a tile. Example: three unit tiles
                                    // starting at corner 0 give a center of 0.5, then 1.0, then
                                    // 1.5, and a width of 3, spanning 0 to 3.
                                    colliderObject.transform.localScale = new Vector3(colliderObject.transform.localScale.x + tileScale.x, colliderObject.transform.localScale.y, colliderObject.transform.localScale.z);
                                    colliderObject.transform.position = new Vector3(colliderObject.transform.position.x + offset.x, colliderObject.transform.position.y, colliderObject.transform.position.z);
                                }
                                OneWayPlatform3D onewayscript = colliderObject.AddComponent<OneWayPlatform3D>();
                                onewayscript.player = player;
                                onewayscript.platformCollider = boxCollider;
                                BoxCollider triggerCollider = colliderObject.AddComponent<BoxCollider>();
                                triggerCollider.isTrigger = true;
                                triggerCollider.material = colliderMaterial;
                                triggerCollider.excludeLayers = 1 << LayerMask.NameToLayer("Logic");
                                // Collider size is in local units, so the trigger is as wide and
                                // deep as the scaled box and half its height.
                                triggerCollider.size = new Vector3(1, 0.5f, 1);
                            }
                            // Handle lava tiles
                            else if (tile == lavaTile)
                            {
                                // Sets the layer again, overriding "Ground". Lava is only checked
                                // when the tile is not a one-way platform.
                                colliderObject.layer = LayerMask.NameToLayer("Logic");
                                colliderObject.AddComponent<DeathByLava>();
                            }

                            // Remove unnecessary renderer components
                            Destroy(colliderObject.GetComponent<MeshRenderer>());
                            Destroy(colliderObject.GetComponent<MeshFilter>());

                            // Optionally set the parent if provided
                            if (parentForColliders != null)
                            {
                                colliderObject.transform.parent = parentForColliders;
                            }
                        }
                    }
                }
            }
        }
    }
}
