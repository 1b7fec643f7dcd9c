// A plain stand-in for Unity's tilemaps (UnityEngine.Tilemaps) and the RuleTile and RuleOverrideTile of its
// 2D Tilemap Extras, not the engine: tiles kept by cell, and RuleTile's own neighbour rules.
using System.Collections.Generic;
using UnityEngine.Tilemaps;

namespace UnityEngine.Tilemaps
{
    public class TileBase : ScriptableObject
    {
    }

    public class Tilemap : Component
    {
        private readonly Dictionary<Vector3Int, TileBase> tiles = new Dictionary<Vector3Int, TileBase>();

        public void SetTile(Vector3Int position, TileBase tile) => tiles[position] = tile;
        public TileBase GetTile(Vector3Int position) => tiles.GetValueOrDefault(position);
        public void ClearAllTiles() => tiles.Clear();
    }
}

namespace UnityEngine
{
    public class RuleTile : TileBase
    {
        public class TilingRuleOutput
        {
            public class Neighbor
            {
                public const int This = 1;
                public const int NotThis = 2;
            }
        }

        // This: the neighbour is this tile; NotThis: it is not; any other rule matches any neighbour.
        public virtual bool RuleMatch(int neighbor, TileBase other)
        {
            switch (neighbor)
            {
                case TilingRuleOutput.Neighbor.This: return other == this;
                case TilingRuleOutput.Neighbor.NotThis: return other != this;
                default: return true;
            }
        }
    }

    public class RuleOverrideTile : TileBase
    {
        public RuleTile m_InstanceTile;
    }
}
