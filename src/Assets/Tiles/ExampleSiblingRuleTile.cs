using UnityEngine;
using UnityEngine.Tilemaps;

/// <summary>
/// Lets this tile be created from the Assets &gt; Create menu.
/// </summary>
[CreateAssetMenu]
public class ExampleSiblingRuleTile : RuleTile
{
    // Define a SiblingGroup enum in your class for easy access later
    public enum SiblingGroup
    {
        Poles, Terrain
    }

    // Add a public member variable to hold the Sibling Group of this Tile
    // This allows you to set it per-Tile to any group in the enum
    public SiblingGroup siblingGroup;

    public override bool RuleMatch(int neighbor, TileBase other)
    {
        // Override tiles are resolved to their instance tile, so the sibling group of the real
        // tile is compared.
        if (other is RuleOverrideTile)
            other = (other as RuleOverrideTile).m_InstanceTile;

        switch (neighbor)
        {

            // Any tile of this type with the same group matches, even a different asset.
            case RuleTile.TilingRuleOutput.Neighbor.This: {
                // In addition, return false if the other Tile does not have the same
                // Sibling Group as this Tile
                return other is ExampleSiblingRuleTile
                    && (other as ExampleSiblingRuleTile).siblingGroup
                        == siblingGroup;
            }

            // This is the exact negation of the This check above.
            case RuleTile.TilingRuleOutput.Neighbor.NotThis: {
                // Return true if the other Tile does not have the same Sibling Group
                // as this Tile
                return !(other is ExampleSiblingRuleTile
                    && (other as ExampleSiblingRuleTile).siblingGroup
                        == siblingGroup);
            }
        }

        // All other neighbor rule kinds keep RuleTile's default matching.
        return base.RuleMatch(neighbor, other);
    }

}
