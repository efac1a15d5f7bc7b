/*
 * Runs a puzzle overlay that the player opens by pressing activate while inside this trigger.
 * Opening it locks player control and fades in the map pieces, eye sprites and map particles. Left
 * and right then move the selection among the eyes, up opens the selected eye, down closes it, and
 * activate again fades everything out and returns control. The moving flag blocks all input while
 * any fade coroutine runs, and each coroutine clears it on its last step. Opening and closing an
 * eye both flip the current state of that eye's linked objects and particles rather than setting
 * fixed values.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class ForestPuzzle : MonoBehaviour
{
    // VARIABLES

    public ForestPuzzleEyes[] eyes;
    /// <summary>
    /// This is the selection Awake reads at start. Moving right stops at index 2 and moving left
    /// stops at 0.
    /// </summary>
    public int currentEye;

    public GameObject[] staticPieces;
    public GameObject[] mapParticles;
    public float particleEmissionRate;

    private bool activated;
    /// <summary>
    /// Moving is set in the same frame a coroutine starts and cleared at that coroutine's end.
    /// While it is set, Update reads no input at all.
    /// </summary>
    private bool moving;
    /// <summary>
    /// Set and cleared by the trigger callbacks, and only for the player's collider.
    /// </summary>
    private bool onRange;

    public AudioClip[] selectionSound;
    public AudioClip[] eyeOpen;
    public AudioClip[] eyeClose;

    /// <summary>
    /// Caches the tk2dSprite of each static piece so the fade loops need not look it up every
    /// frame.
    /// </summary>
    private ArrayList sprites;

    // METHODS

    void Awake()
    {
        // The selected eye is tinted white and the others grey 0.7. Every sprite and particle
        // starts at alpha 0, so nothing shows until ActivatePuzzle runs.
        foreach (ForestPuzzleEyes eye in eyes)
        {
            if (eyes[currentEye] == eye)
            {
                eye.eye.color = new Color(1, 1, 1, 0);
                eye.eyeClosed.color = new Color(1, 1, 1, 0);
            }
            else
            {
                eye.eye.color = new Color(0.7f, 0.7f, 0.7f, 0);
                eye.eyeClosed.color = new Color(0.7f, 0.7f, 0.7f, 0);
            }
        }

        foreach (GameObject particle in mapParticles)
        {
            particle.GetComponent<ParticleSystem>().GetComponent<Renderer>().material.SetColor("_TintColor", new Color(1, 1, 1, 0));
        }

        sprites = new ArrayList();
        foreach (GameObject staticPiece in staticPieces)
        {
            tk2dSprite spriteComponent = staticPiece.GetComponent<tk2dSprite>();
            spriteComponent.color = new Color(1, 1, 1, 0);
            sprites.Add(spriteComponent);
        }

    }

    void Update()
    {
        // The first branch handles the idle state. The else-if branch runs only when the puzzle is
        // open and no animation is playing.
        if (!activated && !moving)
        {
            if (onRange && InputMaster.DownKeyActivate)
            {
                activated = true;
                moving = true;
                StartCoroutine(ActivatePuzzle());
            }
        }
        else if (!moving)
        {
            if (InputMaster.DownKeyRight)
            {
                if (currentEye < 2)
                {
                    if (selectionSound.Length > 0)
                        AudioSource.PlayClipAtPoint(selectionSound[Random.Range(0, selectionSound.Length)], transform.position);

                    // Changing the selection swaps only the tint, keeping each sprite's alpha: the
                    // old eye turns grey and the new one white.
                    eyes[currentEye].eye.color = new Color(0.7f, 0.7f, 0.7f, eyes[currentEye].eye.color.a);
                    eyes[currentEye].eyeClosed.color = new Color(0.7f, 0.7f, 0.7f, eyes[currentEye].eyeClosed.color.a);
                    currentEye++;
                    eyes[currentEye].eye.color = new Color(1, 1, 1, eyes[currentEye].eye.color.a);
                    eyes[currentEye].eyeClosed.color = new Color(1, 1, 1, eyes[currentEye].eyeClosed.color.a);
                }
            }
            else if (InputMaster.DownKeyLeft)
            {
                if (currentEye > 0)
                {
                    if (selectionSound.Length > 0)
                        AudioSource.PlayClipAtPoint(selectionSound[Random.Range(0, selectionSound.Length)], transform.position);

                    eyes[currentEye].eye.color = new Color(0.7f, 0.7f, 0.7f, eyes[currentEye].eye.color.a);
                    eyes[currentEye].eyeClosed.color = new Color(0.7f, 0.7f, 0.7f, eyes[currentEye].eyeClosed.color.a);
                    currentEye--;
                    eyes[currentEye].eye.color = new Color(1, 1, 1, eyes[currentEye].eye.color.a);
                    eyes[currentEye].eyeClosed.color = new Color(1, 1, 1, eyes[currentEye].eyeClosed.color.a);
                }
            }

            // This check runs after the left/right check, so an up or down press in the same frame
            // acts on the newly selected eye.
            if (InputMaster.DownKeyUp)
            {
                if (!eyes[currentEye].open)
                {
                    // The open flag is set before the fade starts. ActivatePuzzle and
                    // DeactivatePuzzle read this flag to decide whether to fade an eye's open
                    // sprite.
                    eyes[currentEye].open = true;
                    moving = true;
                    StartCoroutine(OpenEye(eyes[currentEye]));
                }
            }
            else if (InputMaster.DownKeyDown)
            {
                if (eyes[currentEye].open)
                {
                    eyes[currentEye].open = false;
                    moving = true;
                    StartCoroutine(CloseEye(eyes[currentEye]));
                }
            }

            if (InputMaster.DownKeyActivate)
            {
                activated = false;
                moving = true;
                StartCoroutine(DeactivatePuzzle());
            }
        }
    }

    /// <summary>
    /// Locks control, then over about one second raises the alpha of the static pieces and every
    /// closed-eye sprite. It raises the open-eye sprite only for eyes already open. Map particles
    /// go to a 0.8 grey tint at up to alpha 0.5.
    /// </summary>
    IEnumerator ActivatePuzzle()
    {
        GameMaster.playerMovement.SetState(PlayerMovement.PlayerState.CONTROL_LOCKED);

        float progress = 0;
        while (progress < 1)
        {
            // The step is clamped so progress lands exactly on 1. At 60 fps that is about 60
            // frames. Colours are written after each yield, so the last pass writes full alpha.
            progress += Mathf.Min(Time.deltaTime, 1 - progress);
            yield return null;

            foreach (tk2dSprite sprite in sprites)
            {
                sprite.color = new Color(1, 1, 1, progress);
            }

            foreach (ForestPuzzleEyes eye in eyes)
            {
                if (eye.open)
                {
                    // An eye that is not open keeps its open sprite at its current alpha, which is
                    // 0 after Awake or CloseEye.
                    eye.eye.color = new Color(eye.eye.color.r, eye.eye.color.g, eye.eye.color.b, progress);
                }
                eye.eyeClosed.color = new Color(eye.eyeClosed.color.r, eye.eyeClosed.color.g, eye.eyeClosed.color.b, progress);
            }

            foreach (GameObject particle in mapParticles)
            {
                particle.GetComponent<ParticleSystem>().GetComponent<Renderer>().material.SetColor("_TintColor", new Color(0.8f, 0.8f, 0.8f, progress / 2));
            }
        }
        moving = false;
    }

    IEnumerator DeactivatePuzzle()
    {
        // Mirrors ActivatePuzzle, from alpha 1 down to 0. If activated becomes true while this
        // loop runs, it stops at the current alpha, but moving is still cleared and control is
        // still restored.
        float progress = 1;
        while (progress > 0)
        {
            if (activated)
                break;

            progress -= Mathf.Min(Time.deltaTime, progress);
            yield return null;

            foreach (tk2dSprite sprite in sprites)
            {
                sprite.color = new Color(1, 1, 1, progress);
            }

            foreach (ForestPuzzleEyes eye in eyes)
            {
                if (eye.open)
                {
                    eye.eye.color = new Color(eye.eye.color.r, eye.eye.color.g, eye.eye.color.b, progress);
                }
                eye.eyeClosed.color = new Color(eye.eyeClosed.color.r, eye.eyeClosed.color.g, eye.eyeClosed.color.b, progress);
            }

            foreach (GameObject particle in mapParticles)
            {
                // Fading out uses a 0.5 grey tint, unlike the 0.8 used when fading in.
                particle.GetComponent<ParticleSystem>().GetComponent<Renderer>().material.SetColor("_TintColor", new Color(0.5f, 0.5f, 0.5f, progress / 2));
            }
        }
        moving = false;
        // Control returns to standing only after the fade loop has ended.
        GameMaster.playerMovement.SetState(PlayerMovement.PlayerState.STANDING);
    }

    /// <summary>
    /// Flips the eye's linked objects and particles, plays a random open sound if any are set, then
    /// fades the open sprite from 0 to 1 at double speed. That takes about half a second.
    /// </summary>
    IEnumerator OpenEye(ForestPuzzleEyes eye)
    {
        foreach (GameObject campfire in eye.campfires)
        {
            // The flip reads activeInHierarchy. An object under an inactive parent therefore
            // counts as off and gets set active.
            campfire.SetActive(!campfire.activeInHierarchy);
        }

        foreach (GameObject shadow in eye.shadows)
        {
            shadow.SetActive(!shadow.activeInHierarchy);
        }

        foreach (GameObject wall in eye.walls)
        {
            wall.SetActive(!wall.activeInHierarchy);
        }

        foreach (GameObject particle in eye.mapParticles)
        {
            // Emission toggles between 0 and particleEmissionRate. Any positive rate counts as on.
            if (particle.GetComponent<ParticleSystem>().emissionRate > 0)
            {
                particle.GetComponent<ParticleSystem>().emissionRate = 0;
            }
            else
            {
                particle.GetComponent<ParticleSystem>().emissionRate = particleEmissionRate;
            }
        }

        foreach (GameObject particle in eye.gameMapParticles)
        {
            if (particle.GetComponent<ParticleSystem>().emissionRate > 0)
            {
                particle.GetComponent<ParticleSystem>().emissionRate = 0;
            }
            else
            {
                particle.GetComponent<ParticleSystem>().emissionRate = particleEmissionRate;
            }
        }


        float progress = 0;
        if (eyeOpen.Length > 0)
            AudioSource.PlayClipAtPoint(eyeOpen[Random.Range(0, eyeOpen.Length)], transform.position);
        while (progress < 1)
        {
            progress += Mathf.Min(Time.deltaTime * 2, 1 - progress);
            yield return null;
            eye.eye.color = new Color(1, 1, 1, progress);
        }
        moving = false;
    }

    /// <summary>
    /// Performs exactly the same flips as OpenEye, then fades the open sprite from 1 to 0, leaving
    /// only the closed sprite visible. Closing therefore restores the earlier state only if nothing
    /// else changed those objects in between.
    /// </summary>
    IEnumerator CloseEye(ForestPuzzleEyes eye)
    {
        foreach (GameObject campfire in eye.campfires)
        {
            campfire.SetActive(!campfire.activeInHierarchy);
        }

        foreach (GameObject shadow in eye.shadows)
        {
            shadow.SetActive(!shadow.activeInHierarchy);
        }

        foreach (GameObject wall in eye.walls)
        {
            wall.SetActive(!wall.activeInHierarchy);
        }

        foreach (GameObject particle in eye.mapParticles)
        {
            if (particle.GetComponent<ParticleSystem>().emissionRate > 0)
            {
                particle.GetComponent<ParticleSystem>().emissionRate = 0;
            }
            else
            {
                particle.GetComponent<ParticleSystem>().emissionRate = particleEmissionRate;
            }
        }

        foreach (GameObject particle in eye.gameMapParticles)
        {
            if (particle.GetComponent<ParticleSystem>().emissionRate > 0)
            {
                particle.GetComponent<ParticleSystem>().emissionRate = 0;
            }
            else
            {
                particle.GetComponent<ParticleSystem>().emissionRate = particleEmissionRate;
            }
        }

        float progress = 1;
        if (eyeClose.Length > 0)
            AudioSource.PlayClipAtPoint(eyeClose[Random.Range(0, eyeClose.Length)], transform.position);
        while (progress > 0)
        {
            progress -= Mathf.Min(Time.deltaTime * 2, progress);
            yield return null;
            eye.eye.color = new Color(1, 1, 1, progress);
        }
        moving = false;
    }

    void OnTriggerEnter(Collider collider)
    {
        // Compares by reference with the player's collider, so any other body entering is ignored.
        if (collider == GameMaster.player.GetComponent<Collider>())
        {
            onRange = true;
        }
    }

    void OnTriggerExit(Collider collider)
    {
        if (collider == GameMaster.player.GetComponent<Collider>())
        {
            onRange = false;
        }
    }

    /// <summary>
    /// Serializable so the eyes array and its nested arrays can be filled in the Unity inspector.
    /// </summary>
    [System.Serializable]
    public class ForestPuzzleEyes
    {
        public tk2dSprite eye;
        public tk2dSprite eyeClosed;
        /// <summary>
        /// Toggled by Update before OpenEye or CloseEye runs.
        /// </summary>
        public bool open = false;

        public GameObject[] campfires;
        public GameObject[] walls;
        public GameObject[] shadows;
        public GameObject[] mapParticles;
        public GameObject[] gameMapParticles;
    }
}
