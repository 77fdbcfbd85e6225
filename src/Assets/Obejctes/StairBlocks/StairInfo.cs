/*
 * At start, runs a breadth-first search for each StairObject in the scene. The search covers a 21
 * by 21 grid of x-y cells centred on the cell beside the stair, stepping only where a linecast
 * finds no Block or Stair collider. Each reached cell is stored with its step count in the stair's
 * info dictionary.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class StairInfo : MonoBehaviour
{
    RaycastHit _hitByRay;

    public void Start()
    {
        int plusMinusScale = 10;
        // One grid is reused for every stair and refilled before each search; int.MaxValue - 1
        // marks an unreached cell.
        int[,] map = new int[plusMinusScale * 2 + 1, plusMinusScale * 2 + 1];
        LayerMask _mask = 0;
        _mask = _mask | (1 << LayerMask.NameToLayer("Block"));
        _mask = _mask | (1 << LayerMask.NameToLayer("Stair"));

        // The offset maps world cells to indices, with startPos at (10,10). A cell at startPos +
        // (3,-2) maps to map[13, 8].
        Vector3 maskVec = Vector2.one * plusMinusScale;
        Queue<KeyValuePair<Vector3, Vector3>> routeInfo = new Queue<KeyValuePair<Vector3, Vector3>>();

        Vector2[] dir = new Vector2[] { Vector2.up, Vector2.down, Vector2.left, Vector2.right };
        Vector3 nextP;

        foreach (var stair in FindObjectsOfType<StairObject>())
        {
            // The search starts from the stair cell with x and y rounded and z floored, moved by
            // the stair's move direction.
            Vector3 startPos = new Vector3(Mathf.Round(stair.transform.position.x), Mathf.Round(stair.transform.position.y), (Mathf.Floor(stair.transform.position.z))) + stair.GetMoveDirect();
            stair.info = new Vector3IntDictionary();

            for (int row = 0; row < (plusMinusScale * 2 + 1); row++)
            {
                for (int col = 0; col < (plusMinusScale * 2 + 1); col++)
                {
                    map[row, col] = int.MaxValue - 1;
                }
            }

            map[plusMinusScale, plusMinusScale] = 0;
            routeInfo.Clear();
            routeInfo.Enqueue(new KeyValuePair<Vector3, Vector3>(startPos, startPos));
            while (routeInfo.Count > 0)
            {
                KeyValuePair<Vector3, Vector3> route = routeInfo.Dequeue();
                Vector3 now = route.Key;
                Vector3 prev = route.Value;
                for (int _dir = 0; _dir < 4; _dir++)
                {
                    nextP = now + (Vector3)dir[_dir];
                    // Skips stepping straight back to the cell it came from; other revisits are
                    // stopped by the distance check.
                    if (prev == nextP) continue;
                    Vector3 mapN = nextP - startPos + maskVec;
                    Vector3 mapC = now - startPos + maskVec;
                    int nr = (int)mapN.x, nc = (int)mapN.y, cr = (int)mapC.x, cc = (int)mapC.y;
                    // A neighbour is taken only when inside the grid and when reaching it through
                    // this cell shortens its distance.
                    if ((nr <= plusMinusScale * 2 && nr >= 0 && nc <= plusMinusScale * 2 && nc >= 0)
                        && (map[nr, nc] > (map[cr, cc] + 1)))
                    {
                        //기물 옆에 가지 못하도록 해당 방향으로 linecast함.
                        RaycastHit blockHit = CheckColliderForFindPath(now, dir[_dir], _mask);
                        if (blockHit.collider == null)
                        {
                            map[nr, nc] = map[cr, cc] + 1;
                            routeInfo.Enqueue(new KeyValuePair<Vector3, Vector3>(nextP, now));
                        }
                    }
                }
            }

            for (int row = 0; row < (plusMinusScale * 2 + 1); row++)
            {
                for (int col = 0; col < (plusMinusScale * 2 + 1); col++)
                {
                    // Only cells reached by the search are stored, keyed by world position.
                    if ((map[row, col] != -1) && (map[row, col] != int.MaxValue - 1))
                    {
                        stair.info.Add(startPos + new Vector3(row - plusMinusScale, col - plusMinusScale), map[row, col]);
                    }
                }
            }
        }
    }

    protected RaycastHit CheckColliderForFindPath(Vector3 endPos, LayerMask layerMask)
    {
        Physics.Linecast(endPos, endPos, out _hitByRay, layerMask);

        return _hitByRay;
    }

    /// <summary>
    /// A linecast across one step from basePos. The hit is kept in the shared field, which every
    /// call overwrites.
    /// </summary>
    protected RaycastHit CheckColliderForFindPath(Vector3 basePos, Vector3 direct, LayerMask layerMask)
    {
        Physics.Linecast(basePos, basePos + direct, out _hitByRay, layerMask);
        return _hitByRay;
    }
}
