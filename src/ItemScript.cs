using UnityEngine;
/// <summary>
/// Item script
/// </summary>
public abstract class ItemScript : MonoBehaviour {
    #region FIELDS

    public Animator animator;

    /// <summary>
    /// The minimap icon prefab 
    /// </summary>
    public GameObject minimapIcon;
    
    /// <summary>
    /// The sprite of the item and its halo 
    /// </summary>
    public SpriteRenderer[] childSprites;
    #endregion

    #region METHODS
    /// <summary>
    /// Mark/unmark position when the item is activated/deactivated 
    /// </summary>
    void OnEnable() {
        // Pooled items may be enabled before a stage builds the grid.
        if (GameManagerScript.grid != null) {
            MarkPositionInGrid();
        }
    }

    void OnDisable() {
        if (GameManagerScript.grid != null) {
            UnmarkPositionInGrid();
            DisableCollider();

            // Re-shows the minimap icon so a reused item starts with it visible.
            this.minimapIcon.SetActive(true);

            for (int i = 0; i < this.childSprites.Length; i++) {
                this.childSprites[i].sprite = null;
            }
        }
    }

    protected void OnTriggerEnter2D(Collider2D other) {
        // if collided with the leader
        if (other.CompareTag("Leader")) {
            // The collider is turned off first so the trigger cannot fire again while the used
            // animation plays.
            DisableCollider();
            // Destroys item only if animator was assigned i.e. not for the ally icon
            if (this.animator) {
                PlayItemSoundEffect();
                this.animator.SetTrigger("isUsed");
            }
            // The cell is freed before the effect runs.
            UnmarkPositionInGrid();
            ActivateItemEffect(other);
        }
    }
    /// <summary>
    /// Service method to enable collider
    /// </summary>
    protected void EnableCollider() {
        this.collider2D.enabled = true;
    }

    /// <summary>
    /// Service method to disable collider
    /// </summary>
    protected void DisableCollider() {
        this.collider2D.enabled = false;
    }
    /// <summary>
    /// Service method to destroy item
    /// </summary>
    private void DestroyItem() {
        SingletonNode<PoolingManagerScript>.Instance.DestroyPooledObject(this.gameObject);
    }

    /// <summary>
    /// Services the method to mark the item in the grid as an obstacle
    /// </summary>
    private void MarkPositionInGrid() {
        // No bounds check here: a position off the board throws IndexOutOfRangeException. For
        // example, (5, -3) marks grid[2, 4].
        var x = (int)this.transform.position.x - 1;
        var y = -(int)this.transform.position.y - 1;

        // Assigned, not incremented, so overlapping items share one mark, and removing either one
        // clears it.
        GameManagerScript.grid[y, x].obstacle = 1;
    }

    /// <summary>
    /// Services the method to unmark the item in the grid
    /// </summary>
    private void UnmarkPositionInGrid() {
        var x = (int)this.transform.position.x - 1;
        var y = -(int)this.transform.position.y - 1;

        GameManagerScript.grid[y, x].obstacle = 0;
    }

    /// <summary>
    /// Activates item's effect on the leader, set by derived class
    /// </summary>
    protected abstract void ActivateItemEffect(Collider2D playerCollider);

    /// <summary>
    /// Plays item's sound effect, set by deriving class
    /// </summary>
    protected abstract void PlayItemSoundEffect();
    #endregion
}
