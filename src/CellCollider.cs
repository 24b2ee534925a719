/*
 * Holds one road cell's obstacle zones, given as positions along the cell's progress plus sideways
 * tilt bounds, and tells a runner or chaser which collision it suffers there. Both
 * getCollisionResult overloads check the zones in a fixed order (jump, duck, then for the player
 * the two lean zones), and each zone that hits overwrites the result of the earlier ones. The
 * player check also catches frames that step past a zone, mirrors lean zones for right-hand half
 * tiles, and turns touches at a zone's edge into a single stumble. OnDrawGizmos draws the same
 * zones as scene markers for editing.
 */
using UnityEngine;

public class CellCollider : MonoBehaviour
{
    /// <summary>
    /// Half the player's width in tilt units: a lean zone only hits when tilt ± 0.05 lies wholly
    /// inside the zone's left and right bounds.
    /// </summary>
    private static float _playerRadiusX = 0.05f;
    private static float _playerRadiusZ = 0.1f;

    /// <summary>
    /// Jump-zone progress marks, meant to be ordered start ≤ splat ≤ stumble ≤ end; on gap tiles
    /// they split the zone into three bands of decreasing severity.
    /// </summary>
    public bool jumpActive;
    public float jumpStart;
    public float jumpSplat;
    public float jumpStumble;
    public float jumpEnd;

    public bool duckActive;
    public float duckStart;
    public float duckEnd;

    /// <summary>
    /// Lean-zone bounds as authored for left-hand tiles; left/right are tilt values and edgeWidth
    /// is the inner strip at each side that only causes a stumble.
    /// </summary>
    public bool lean1Active;
    public float lean1Start;
    public float lean1End;
    public float lean1Left;
    public float lean1Right;
    public float lean1EdgeWidth;

    public bool lean2Active;
    public float lean2Start;
    public float lean2End;
    public float lean2Left;
    public float lean2Right;
    public float lean2EdgeWidth;

    /// <summary>
    /// When set, jumping clears a duck zone as well as sliding does.
    /// </summary>
    public bool canJumpOverDuck;

    public string splatSound = string.Empty;

    /// <summary>
    /// Once set, later edge touches give no further stumble; this class only ever sets them to
    /// true, so clearing happens through the property setters.
    /// </summary>
    private bool _hasStumbled1 = false;
    private bool _hasStumbled2 = false;

    public bool hasStumbled1
    {
        get
        {
            return this._hasStumbled1;
        }
        set
        {
            this._hasStumbled1 = value;
        }
    }
    public bool hasStumbled2
    {
        get
        {
            return this._hasStumbled2;
        }
        set
        {
            this._hasStumbled2 = value;
        }
    }

    /// <summary>
    /// Each active zone is tested in turn and only assigns when it hits, so the last zone that hits
    /// wins; jumping or sliding, as read from player.currentAction, is what avoids each zone.
    /// </summary>
    public PlayerController.playerCollisionResult getCollisionResult(PlayerController player)
    {
        PlayerController.playerCollisionResult result = PlayerController.playerCollisionResult.none;

        if (this.jumpActive)
        {
            // On broken and switch tiles the gap band depends on progress: start–splat gives
            // noJumpGap, splat–stumble noJumpGapAlmost, stumble–end NoJumpGapOnlyJust; at a shared
            // boundary the later test wins, so exactly jumpSplat gives noJumpGapAlmost.
            if (player.currentCell.type == RoadCell.cellType.I_Tile_Broken || player.currentCell.type == RoadCell.cellType.I_Tile_Switch)
            {
                if (player.cellProgress >= this.jumpStart && player.cellProgress <= this.jumpSplat && player.currentAction != PlayerController.playerAction.jumping)
                    result = PlayerController.playerCollisionResult.noJumpGap;
                if (player.cellProgress >= this.jumpSplat && player.cellProgress <= this.jumpStumble && player.currentAction != PlayerController.playerAction.jumping)
                    result = PlayerController.playerCollisionResult.noJumpGapAlmost;
                if (player.cellProgress >= this.jumpStumble && player.cellProgress <= this.jumpEnd && player.currentAction != PlayerController.playerAction.jumping)
                    result = PlayerController.playerCollisionResult.NoJumpGapOnlyJust;

                // Catches a frame that stepped over jumpEnd without landing in any band, e.g. last
                // frame 0.70, jumpEnd 0.75, now 0.80: none of the band tests match, but this gives
                // noJumpGap.
                if (player.cellProgressLastFrame <= this.jumpEnd || player.cellProgressAdvancedThisFrame)
                {
                    if (player.cellProgress > this.jumpEnd && player.currentAction != PlayerController.playerAction.jumping)
                        result = PlayerController.playerCollisionResult.noJumpGap;
                }
            }

            if (player.currentCell.type == RoadCell.cellType.I_Tile_Jump)
            {
                // A barrier is hit anywhere from jumpStart to jumpEnd, or when this frame passed
                // jumpEnd, unless the player is jumping.
                if ((player.cellProgress >= this.jumpStart && player.cellProgress <= this.jumpEnd) 
                    || ((player.cellProgressLastFrame <= this.jumpEnd || player.cellProgressAdvancedThisFrame) && player.cellProgress > this.jumpEnd))
                {
                    if (player.currentAction != PlayerController.playerAction.jumping)
                    {
                        result = PlayerController.playerCollisionResult.noJumpObstacle;
                    }
                }
            }
        }
        if (this.duckActive)
        {
            // Same in-band-or-stepped-past test as the jump barrier, so a fast frame cannot skip
            // the low bar.
            if ((player.cellProgress >= this.duckStart && player.cellProgress <= this.duckEnd)
                    || ((player.cellProgressLastFrame <= this.duckEnd || player.cellProgressAdvancedThisFrame) && player.cellProgress > this.duckEnd))
            {
                if (this.canJumpOverDuck)
                {
                    if (player.currentAction != PlayerController.playerAction.jumping && player.currentAction != PlayerController.playerAction.sliding)
                        result = PlayerController.playerCollisionResult.noDuck;
                }
                else
                {
                    if (player.currentAction != PlayerController.playerAction.sliding)
                        result = PlayerController.playerCollisionResult.noDuck;
                }
            }
        }
        if (this.lean1Active)
        {
            float targetTiltLeft = this.lean1Left;
            float targetTiltRight = this.lean1Right;
            float targetStart = this.lean1Start;
            float targetEnd = this.lean1End;
            // Right-hand half tiles mirror the zone: tilt bounds swap and negate and progress
            // becomes 1 − x. E.g. left −0.5, right 0.1, start 0.2, end 0.6 gives left −0.1, right
            // 0.5, and after the swap below start 0.4, end 0.8.
            if (player.currentCell.type == RoadCell.cellType.I_Tile_Half_R || player.currentCell.type == RoadCell.cellType.I_Tile_Half_Front_R || player.currentCell.type == RoadCell.cellType.I_Tile_Half_Rear_R || player.currentCell.type == RoadCell.cellType.I_Tile_Half_Wide_R)
            {
                targetTiltLeft = this.lean1Right * -1.0f;
                targetTiltRight = this.lean1Left * -1.0f;
                targetStart = 1.0f - this.lean1Start;
                targetEnd = 1.0f - this.lean1End;
                // Reordering keeps start ≤ end so the range test below still works after
                // mirroring.
                if (targetStart > targetEnd)
                {
                    targetStart = 1.0f - this.lean1End;
                    targetEnd = 1.0f - this.lean1Start;
                }
            }
            // On rear half tiles the lean zone is tested even mid-jump, so jumping does not avoid
            // it there.
            if (player.currentAction != PlayerController.playerAction.jumping || player.currentCell.type == RoadCell.cellType.I_Tile_Half_Rear_R || player.currentCell.type == RoadCell.cellType.I_Tile_Half_Rear_L)
            {
                if (player.cellProgress >= targetStart && player.cellProgress <= targetEnd)
                {
                    // Whole width must fit: with left −0.5 and right 0.1, tilt −0.3 spans −0.35 to
                    // −0.25 and fits.
                    if (player.tilt - _playerRadiusX >= targetTiltLeft && player.tilt + _playerRadiusX <= targetTiltRight)
                    {
                        // With edgeWidth 0.2 the right strip starts at −0.1; tilt 0.0 spans −0.05
                        // to 0.05, touches it and stumbles, while tilt −0.3 misses both strips and
                        // takes the full hit below.
                        if (player.tilt + _playerRadiusX <= targetTiltLeft + this.lean1EdgeWidth || player.tilt - _playerRadiusX >= targetTiltRight - this.lean1EdgeWidth)
                        {
                            // Rear half tiles never stumble, so an edge touch there gives no
                            // result at all.
                            if (!this._hasStumbled1 && player.currentCell.type != RoadCell.cellType.I_Tile_Half_Rear_R && player.currentCell.type != RoadCell.cellType.I_Tile_Half_Rear_L)
                            {
                                this._hasStumbled1 = true;
                                result = PlayerController.playerCollisionResult.noLeanStumble;
                            }
                        }
                        else if (player.currentCell.type == RoadCell.cellType.I_Tile_Half_Rear_R || player.currentCell.type == RoadCell.cellType.I_Tile_Half_Rear_L)
                        {
                            // A full lean hit counts as a barrier on rear half tiles and as a gap
                            // on the other tiles.
                            result = PlayerController.playerCollisionResult.noJumpObstacle;
                        }
                        else
                        {
                            result = PlayerController.playerCollisionResult.noJumpGap;
                        }
                    }
                }
            }
        }
        // Mirrored for right-hand tiles exactly as the lean1 zone is.
        if (this.lean2Active)
        {
            float targetTiltLeft = this.lean2Left;
            float targetTiltRight = this.lean2Right;
            float targetStart = this.lean2Start;
            float targetEnd = this.lean2End;
            if (player.currentCell.type == RoadCell.cellType.I_Tile_Half_R || player.currentCell.type == RoadCell.cellType.I_Tile_Half_Front_R || player.currentCell.type == RoadCell.cellType.I_Tile_Half_Rear_R || player.currentCell.type == RoadCell.cellType.I_Tile_Half_Wide_R)
            {
                targetTiltLeft = this.lean2Right * -1.0f;
                targetTiltRight = this.lean2Left * -1.0f;
                targetStart = 1.0f - this.lean2Start;
                targetEnd = 1.0f - this.lean2End;
                if (targetStart > targetEnd)
                {
                    targetStart = 1.0f - this.lean2End;
                    targetEnd = 1.0f - this.lean2Start;
                }
            }
            // Unlike the lean1 zone, a jump always avoids this zone.
            if (player.currentAction != PlayerController.playerAction.jumping && player.cellProgress >= targetStart && player.cellProgress <= targetEnd)
            {
                if (player.tilt - _playerRadiusX >= targetTiltLeft && player.tilt + _playerRadiusX <= targetTiltRight)
                {
                    // An edge touch gives one stumble while the flag is clear; a later edge touch
                    // reports nothing, and a full hit gives noLean.
                    if (player.tilt + _playerRadiusX <= targetTiltLeft + this.lean2EdgeWidth || player.tilt - _playerRadiusX >= targetTiltRight - this.lean2EdgeWidth)
                    {
                        if (!this._hasStumbled2)
                        {
                            this._hasStumbled2 = true;
                            result = PlayerController.playerCollisionResult.noLeanStumble;
                        }
                    }
                    else
                    {
                        result = PlayerController.playerCollisionResult.noLean;
                    }
                }
            }
        }

        // Several zones hitting in one frame yield the last one checked: lean2 over lean1 over
        // duck over jump.
        return result;
    }

    /// <summary>
    /// Chaser version: the gap only hits from jumpStart to jumpSplat, no stepped-past test is made,
    /// and lean zones are ignored, so a chaser never stumbles.
    /// </summary>
    public PlayerController.playerCollisionResult getCollisionResult(ChaserController chaser)
    {
        PlayerController.playerCollisionResult result = PlayerController.playerCollisionResult.none;

        if (this.jumpActive)
        {
            if (chaser.currentCell.type == RoadCell.cellType.I_Tile_Broken || chaser.currentCell.type == RoadCell.cellType.I_Tile_Switch)
            {
                if (chaser.cellProgress >= this.jumpStart && chaser.cellProgress <= this.jumpSplat && chaser.currentAction != ChaserController.chaserAction.jumping)
                    result = PlayerController.playerCollisionResult.noJumpGap;
            }
            
            if (chaser.currentCell.type == RoadCell.cellType.I_Tile_Jump)
            {
                if (chaser.cellProgress >= this.jumpStart && chaser.cellProgress <= this.jumpEnd && chaser.currentAction != ChaserController.chaserAction.jumping)
                {
                    result = PlayerController.playerCollisionResult.noJumpObstacle;
                }
            }
        }
        if (this.duckActive)
        {
            if (chaser.cellProgress >= this.duckStart && chaser.cellProgress <= this.duckEnd)
            {
                if (this.canJumpOverDuck)
                {
                    if (chaser.currentAction != ChaserController.chaserAction.jumping && chaser.currentAction != ChaserController.chaserAction.sliding)
                        result = PlayerController.playerCollisionResult.noDuck;
                }
                else
                {
                    if (chaser.currentAction != ChaserController.chaserAction.sliding)
                        result = PlayerController.playerCollisionResult.noDuck;
                }
            }
        }

        return result;
    }

    /// <summary>
    /// Draws each active zone above the cell so the progress marks can be tuned in the editor.
    /// </summary>
    private void OnDrawGizmos()
    {
        // A temporary north-facing cell turns progress into an offset, so markers always assume a
        // north cell and show lean zones unmirrored.
        RoadCell cell = new RoadCell();
        cell.direction = RoadCell.cellDirection.north;

        if (this.jumpActive)
        {
            // start
            Vector3 startPoint = this.transform.position + cell.getCellProgressPosition(this.jumpStart, RoadCell.cellDirection.north, RoadCell.cellDirection.north); 
            startPoint.y += 0.8f;
            // Each progress mark is a 2-unit line across the cell, raised 0.8 above it, with its
            // own icon.
            Gizmos.DrawRay(startPoint + Vector3.left, Vector3.right * 2.0f);
            Gizmos.DrawIcon(startPoint, "ico_js.png");

            // splat
            Vector3 splatPoint = this.transform.position + cell.getCellProgressPosition(this.jumpSplat, RoadCell.cellDirection.north, RoadCell.cellDirection.north);
            splatPoint.y += 0.8f;
            Gizmos.DrawRay(splatPoint + Vector3.left, Vector3.right * 2.0f);
            Gizmos.DrawIcon(splatPoint, "ico_jh.png");

            // stumble
            Vector3 stumblePoint = this.transform.position + cell.getCellProgressPosition(this.jumpStumble, RoadCell.cellDirection.north, RoadCell.cellDirection.north);
            stumblePoint.y += 0.8f;
            Gizmos.DrawRay(stumblePoint + Vector3.left, Vector3.right * 2.0f);
            Gizmos.DrawIcon(stumblePoint, "ico_jt.png");

            // end
            Vector3 endPoint = this.transform.position + cell.getCellProgressPosition(this.jumpEnd, RoadCell.cellDirection.north, RoadCell.cellDirection.north);
            endPoint.y += 0.8f;
            Gizmos.DrawRay(endPoint + Vector3.left, Vector3.right * 2.0f);
            Gizmos.DrawIcon(endPoint, "ico_je.png");
        }

        if (this.duckActive)
        {
            // start
            Vector3 startPoint = this.transform.position + cell.getCellProgressPosition(this.duckStart, RoadCell.cellDirection.north, RoadCell.cellDirection.north);
            startPoint.y += 0.8f;
            Gizmos.DrawRay(startPoint + Vector3.left, Vector3.right * 2.0f);
            Gizmos.DrawIcon(startPoint, "ico_ds.png");

            // end
            Vector3 endPoint = this.transform.position + cell.getCellProgressPosition(this.duckEnd, RoadCell.cellDirection.north, RoadCell.cellDirection.north);
            endPoint.y += 0.8f;
            Gizmos.DrawRay(endPoint + Vector3.left, Vector3.right * 2.0f);
            Gizmos.DrawIcon(endPoint, "ico_de.png");
        }

        if (this.lean1Active)
        {
            // The lean zone is drawn as a rectangle from start to end progress, with x offset by
            // the left and right tilt bounds.
            Vector3 start = this.transform.position + cell.getCellProgressPosition(this.lean1Start, RoadCell.cellDirection.north, RoadCell.cellDirection.north);
            Vector3 end = this.transform.position + cell.getCellProgressPosition(this.lean1End, RoadCell.cellDirection.north, RoadCell.cellDirection.north);
            start.y += 0.8f;
            end.y += 0.8f;

            Vector3 left = start;
            left.x += this.lean1Left;
            Vector3 right = start;
            right.x += this.lean1Right;
            Vector3 left2 = end;
            left2.x += this.lean1Left;
            Vector3 right2 = end;
            right2.x += this.lean1Right;

            Gizmos.DrawLine(left, right);
            Gizmos.DrawLine(left2, right2);
            Gizmos.DrawLine(left, left2);
            Gizmos.DrawLine(right, right2);

            // Inner lines show where the edge strips end; between them lies the full-hit area.
            Vector3 edgeLeft = left;
            edgeLeft.x += this.lean1EdgeWidth;
            Vector3 edgeLeft2 = left2;
            edgeLeft2.x += this.lean1EdgeWidth;
            Gizmos.DrawLine(edgeLeft, edgeLeft2);

            Vector3 edgeRight = right;
            edgeRight.x -= this.lean1EdgeWidth;
            Vector3 edgeRight2 = right2;
            edgeRight2.x -= this.lean1EdgeWidth;
            Gizmos.DrawLine(edgeRight, edgeRight2);
        }
        if (this.lean2Active)
        {
            Vector3 start = this.transform.position + cell.getCellProgressPosition(this.lean2Start, RoadCell.cellDirection.north, RoadCell.cellDirection.north);
            Vector3 end = this.transform.position + cell.getCellProgressPosition(this.lean2End, RoadCell.cellDirection.north, RoadCell.cellDirection.north);
            start.y += 0.8f;
            end.y += 0.8f;

            Vector3 left = start;      
            left.x += this.lean2Left;
            Vector3 right = start;      
            right.x += this.lean2Right;
            Vector3 left2 = end;      
            left2.x += this.lean2Left;
            Vector3 right2 = end;      
            right2.x += this.lean2Right;

            Gizmos.DrawLine(left, right);
            Gizmos.DrawLine(left2, right2);
            Gizmos.DrawLine(left, left2);
            Gizmos.DrawLine(right, right2);

            Vector3 edgeLeft = left;
            edgeLeft.x += this.lean2EdgeWidth;
            Vector3 edgeLeft2 = left2;
            edgeLeft2.x += this.lean2EdgeWidth;
            Gizmos.DrawLine(edgeLeft, edgeLeft2);

            Vector3 edgeRight = right;
            edgeRight.x -= this.lean2EdgeWidth;
            Vector3 edgeRight2 = right2;
            edgeRight2.x -= this.lean2EdgeWidth;
            Gizmos.DrawLine(edgeRight, edgeRight2);
        }
    }
}
