/*
 * Keeps the camera attached to the current party leader and drives the on-screen feedback that
 * travels with it: four edge arrows, a party notification bar, mission-clear and game-over
 * objects, and a short shake. Awake builds the arrows and bar from prefabs at screen-edge
 * positions, parents them to the camera and hides them. The Display methods are the public entry
 * points. The arrow and bar calls only set state and restart a named coroutine, which does the
 * timed show and hide. The arrow calls and their coroutine share state through
 * currentArrowDirection and lastArrowDirection.
 */
using UnityEngine;
using System;
using System.Collections;
using Random = UnityEngine.Random;

//attach to "Main Camera"
public class CameraFollowScript : MonoBehaviour
{
    /// <summary>
    /// Distance in screen pixels from the bottom edge at which the notification bar is spawned; it
    /// is read only once, in Awake.
    /// </summary>
    [Range(0, 20)]
    public int partyNotificationBarOffset;

    public Transform target;
    public Transform missionClearObject;
    public Transform gameOverObject;

    public GameObject arrowPrefab;
    public GameObject partyNotifcationBarPrefab;

    private static float epsilon = 0.0001f;
    private static float cameraSpeed = 5f;
    private static float cameraShakeTime = 0.25f;
    private static float cameraShakeInterval = 0.1f;
    private static float cameraShakeDistance = 0.1f;
    // Instances
    private Transform transform;
    private SpriteRenderer nameSpriteRenderer;
    private GameObject partyNotificationBar;
    /// <summary>
    /// Indexed 0 up, 1 down, 2 left, 3 right, matching the rotations given in Awake; a direction
    /// outside 0..3 passed to DisplayDirectionArrow throws inside the coroutine.
    /// </summary>
    private GameObject[] arrows;
    /// <summary>
    /// currentArrowDirection is the arrow most recently requested; lastArrowDirection is the one
    /// shown before it, which the coroutine hides when the two differ.
    /// </summary>
    private int currentArrowDirection;
    private int lastArrowDirection;

    void Awake()
    {
        transform = GetComponent<Transform>();
        arrows = new GameObject[4];
        currentArrowDirection = 0;
        lastArrowDirection = 0;
        
        // Each point uses depth 1, so its object sits one world unit in front of the camera at
        // top-centre, bottom-centre, left-middle or right-middle of the screen; with a 1920x1080
        // view the up arrow comes from pixel (960, 1080).
        float screenWidth = camera.pixelWidth;
        float screenHeight = camera.pixelHeight;
        Vector3 upArrowPosition = camera.ScreenToWorldPoint(new Vector3(screenWidth/2, screenHeight, 1));
        Vector3 downArrowPosition = camera.ScreenToWorldPoint(new Vector3(screenWidth/2, 0, 1));
        Vector3 leftArrowPosition = camera.ScreenToWorldPoint(new Vector3(0, screenHeight/2, 1));
        Vector3 rightArrowPosition = camera.ScreenToWorldPoint(new Vector3(screenWidth, screenHeight/2, 1));
        
        
        arrows[0] = Instantiate(arrowPrefab, upArrowPosition, Quaternion.identity) as GameObject;
        arrows[1] = Instantiate(arrowPrefab, downArrowPosition, Quaternion.Euler(new Vector3(0, 0, 180))) as GameObject;
        arrows[2] = Instantiate(arrowPrefab, leftArrowPosition, Quaternion.Euler(new Vector3(0, 0, 90))) as GameObject;
        arrows[3] = Instantiate(arrowPrefab, rightArrowPosition, Quaternion.Euler(new Vector3(0, 0, -90))) as GameObject;

        Vector3 notificaitonBarPosition = camera.ScreenToWorldPoint(new Vector3(screenWidth/2, partyNotificationBarOffset, 1));
        partyNotificationBar = Instantiate(partyNotifcationBarPrefab, notificaitonBarPosition, Quaternion.identity) as GameObject;
        
        // Parenting to the camera keeps the arrows and bar fixed on screen while the camera
        // follows the leader.
        arrows[0].transform.parent = transform;
        arrows[1].transform.parent = transform;
        arrows[2].transform.parent = transform;
        arrows[3].transform.parent = transform;
        
        partyNotificationBar.transform.parent = transform;
        
        arrows[0].SetActive(false);
        arrows[1].SetActive(false);
        arrows[2].SetActive(false);
        arrows[3].SetActive(false);
        
        partyNotificationBar.SetActive(false);
        
        // The bar prefab must have a SpriteRenderer on its first child, because
        // DisplayPartyNotificationBar swaps that sprite.
        nameSpriteRenderer = partyNotificationBar.transform.GetChild(0).GetComponent<SpriteRenderer>();
    }
    
    void Start()
    {
        // The target is replaced by the current leader's transform only when one was assigned in
        // the Inspector. The camera then becomes the leader's child, so it follows without
        // per-frame code.
        if(target != null) {
            target = GamePlay.CurrentLeaderScript.transform;
            transform.parent = target.transform;  
        }
    }
    
    public void DisplayMissionClear()
    {
        // Arrows are hidden at once; an arrow coroutine still waiting can only hide its arrow
        // later, never show one.
        arrows[0].SetActive(false);
        arrows[1].SetActive(false);
        arrows[2].SetActive(false);
        arrows[3].SetActive(false);
        missionClearObject.gameObject.SetActive(true);
    }

    public void DisplayGameOver()
    {
        arrows[0].SetActive(false);
        arrows[1].SetActive(false);
        arrows[2].SetActive(false);
        arrows[3].SetActive(false);
        gameOverObject.gameObject.SetActive(true);
    }

    public void DisplayDirectionArrow(int direction)
    {
        // StopCoroutine with a string stops only coroutines started with that same string, so both
        // calls use the name. Restarting resets the 0.6 second timer, so repeated calls in one
        // direction keep that arrow visible.
        lastArrowDirection = currentArrowDirection;
        currentArrowDirection = direction;
        
        StopCoroutine("DisplayDirectionArrowCoroutine");
        StartCoroutine("DisplayDirectionArrowCoroutine");
    }

    public void DisplayPartyNotificationBar(Sprite nameSprite)
    {
        // The sprite is set before the restart, so a repeat call during a display swaps the name
        // and gives it a fresh 2 seconds.
        nameSpriteRenderer.sprite = nameSprite;

        StopCoroutine("DisplayPartyNotificationBarCoroutine");
        StartCoroutine("DisplayPartyNotificationBarCoroutine");
    }
    
    public IEnumerator ShakeCameraCoroutine() {
        // Uses real time, so the shake lasts 0.25 seconds whatever Time.timeScale is. The -100
        // start forces an offset on the first frame. After that a new offset is picked once more
        // than 0.1 seconds have passed, so at 60 fps offsets land near 0, 0.117 and 0.233 seconds.
        Vector3 originalCameraPosition = transform.position;
        float startTime = Time.realtimeSinceStartup;
        float timeSinceLastShake = -100.00f; // start at some point not accounted for.
        Vector3 shakeDelta = Vector3.zero;
        while(Time.realtimeSinceStartup - startTime < cameraShakeTime) {
            if(Time.realtimeSinceStartup - timeSinceLastShake > cameraShakeInterval) {
                // Do the shaking
                timeSinceLastShake = Time.realtimeSinceStartup;
                // The offset lies within a radius of 0.1 in x and y; the Vector2 converts with z
                // at 0, so depth is unchanged.
                shakeDelta = Random.insideUnitCircle*cameraShakeDistance;
                transform.position = originalCameraPosition + shakeDelta;
            }
            yield return null;
        }
        // When done, put the camera back where you got it from.
        transform.position = originalCameraPosition;
    }

    private IEnumerator DisplayDirectionArrowCoroutine()
    {
        // A changed direction hides the previous arrow first, which covers a coroutine that was
        // stopped during its wait before it could hide that arrow.
        if(currentArrowDirection != lastArrowDirection)
        {
            arrows[lastArrowDirection].SetActive(false);
        }
        lastArrowDirection = currentArrowDirection;
        arrows[currentArrowDirection].SetActive(true);
        
        // After 0.6 seconds of scaled time the arrow shown above is hidden, because
        // lastArrowDirection now equals the direction shown.
        yield return new WaitForSeconds(0.6f);
        
        arrows[lastArrowDirection].SetActive(false);
        yield return null;
    }
    
    private IEnumerator DisplayPartyNotificationBarCoroutine()
    {
        // Shown for 2 seconds of scaled time; a restart through DisplayPartyNotificationBar
        // cancels the pending hide.
        partyNotificationBar.SetActive(true);
        
        yield return new WaitForSeconds(2f);
        
        partyNotificationBar.SetActive(false);
        yield return null;
    }
}
