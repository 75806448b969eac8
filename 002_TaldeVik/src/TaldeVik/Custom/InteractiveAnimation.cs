/*
 * Runs a gaze-driven ball kick. While idle, the animator plays a random idle every idleInterval
 * seconds. Holding the camera ray on the interaction layer fills a radial cursor, and a full
 * cursor enters play mode and fades in the play controls. Two sliders then sweep back and forth
 * until the ray hits the objects named "Power" and "Direction". At that point the animator is
 * disabled and a Rigidbody launches the ball. After ballBounceTime seconds the body is removed,
 * the original pose is restored and the animator resumes. A blob shadow follows the ball, and its
 * alpha is set by the ball's height.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Random = UnityEngine.Random;

namespace TaldeVik.Custom
{
    public class InteractiveAnimation : MonoBehaviour
    {
        //Parameters
        [SerializeField] private int ballBounceTime = 5;
        /// <summary>
        /// The fill per frame is 0.01 × (multiplier + 1), so the default of 1 adds 0.02 and fills
        /// the cursor in 50 frames.
        /// </summary>
        [SerializeField] private int gazeFillSpeedMultiplier = 1;
        [SerializeField] private int idleInterval = 10;

        //Serialized
        [SerializeField] private GameObject blobShadow, occlusion;
        [SerializeField] private Transform shadowOcclusionParent;
        /// <summary>
        /// ground is the Y of the shadow plane. blobAlphaDamp is the height above ground at which
        /// the shadow becomes fully transparent.
        /// </summary>
        [SerializeField] private float ground, groundBallY, blobAlphaDamp;

        /// <summary>
        /// These colliders are active only while a shot is in flight.
        /// </summary>
        [SerializeField] private Transform collidersContainer;

        //GamePlay
        [SerializeField] private bool enableGame;
        [SerializeField] private Slider sliderPower, sliderDirection;
        /// <summary>
        /// The left and right transforms are blended by the direction slider. The final transform
        /// receives the blend, and its forward is the launch direction.
        /// </summary>
        [SerializeField] private Transform dirLeftTransform, dirRightTransform, dirFinalTransform;
        [SerializeField] private LayerMask interacionLayer;
        [SerializeField] private Image gazeImage;
        [SerializeField] private CanvasGroup playGroup;

        //Misc
        [SerializeField] private Vector3 ballRotationFix;

        //Cache
        private Vector3 originalPos;
        /// <summary>
        /// Captured in Awake and restored after every shot.
        /// </summary>
        private Quaternion originalRot;
        private Material shadowMaterial;
        private Animator anim;
        private AudioSource audioSource;
        private Rigidbody rb;

        //Gameplay logic
        private bool directionChosen;
        private bool powerChosen;
        private bool ballShot;
        private bool rbRemoved;

        //Gaze logic
        private bool isGazing, isPlaying;
        /// <summary>
        /// Kept so that gazing again can stop a running fade and restore full alpha.
        /// </summary>
        private Coroutine gazeFadeRoutine;
        /// <summary>
        /// These flags set the sweep direction of each ping-pong slider.
        /// </summary>
        private bool sliderPowerUp = true;
        private bool sliderDirectionRight = true;

        //Animations logic
        private float timeSinceLastIdle;
        private float posYAtLastFrame;
        private bool playedThisBounce;
        private float timeSinceBallShot;

        private void Awake()
        {
            Init();
        }

        // Update is called once per frame
        private void Update()
        {
            // Input and gameplay run in Update. Reset and the shadow run in LateUpdate, after
            // animation has been applied, so the shadow uses the animated position.
            IdleRandomAnimations();
            CheckGaze();
            PlayGame();
        }

        private void LateUpdate()
        {
            ResetBall();
            UpdateAnimationAssets();
        }

        private void Init()
        {
            shadowMaterial = blobShadow.GetComponent<Renderer>().sharedMaterial;
            // This changes the shader of the shared material, which affects every renderer that
            // uses it.
            shadowMaterial.shader = Shader.Find("Unlit/Alpha");

            occlusion.GetComponent<Renderer>().sharedMaterial.shader = Shader.Find("Unlit/Alpha");

            anim = gameObject.GetComponent<Animator>();
            audioSource = gameObject.GetComponent<AudioSource>();
            originalPos = transform.position;
            originalRot = transform.rotation;

            collidersContainer.gameObject.SetActive(false);
        }

        private void UpdateAnimationAssets()
        {
            shadowOcclusionParent.up = Vector3.back;

            blobShadow.transform.position =
                new Vector3(blobShadow.transform.position.x, ground, blobShadow.transform.position.z);
            // With ground 0 and damp 2, a height of 0.5 gives alpha 0.75. Any height of 2 or more
            // gives 0, and a height at or below the ground gives 1.
            var alpha = Mathf.InverseLerp(ground + blobAlphaDamp, ground, transform.position.y);
            shadowMaterial.SetColor("_Color",
                new Color(shadowMaterial.GetColor("_Color").r, shadowMaterial.GetColor("_Color").g,
                    shadowMaterial.GetColor("_Color").b, alpha));
        }

        private void IdleRandomAnimations()
        {
            if (isPlaying || isGazing) return;

            if (Time.time > timeSinceLastIdle + idleInterval)
            {
                // The integer Random.Range excludes its maximum, so r is 1, 2 or 3 and one of the
                // three idles always fires.
                var r = Random.Range(1, 4);
                if (r == 1) anim.SetTrigger("IdleA");
                if (r == 2) anim.SetTrigger("IdleB");
                if (r == 3) anim.SetTrigger("IdleC");

                timeSinceLastIdle = Time.time;
            }
        }

        public void PlaySound(float volume)
        {
            audioSource.volume = volume;
            audioSource.Play();
        }

        //Probably over-complicated
        public void CheckGaze()
        {
            if (!enableGame) return;

            if (isPlaying) return;

            //Raycast from camera, onto a layer that can interact
            RaycastHit hit;
            if (Physics.Raycast(Camera.main.transform.position, Camera.main.transform.forward, out hit,
                Mathf.Infinity, interacionLayer, QueryTriggerInteraction.Ignore))
            {
                // The fill is added per frame and not scaled by deltaTime, so the fill speed
                // depends on frame rate.
                if (isGazing)
                    gazeImage.fillAmount += 0.01f * (gazeFillSpeedMultiplier + 1); //Not proper time mutiplication
                else
                {
                    isGazing = true;
                    // Starting a new gaze cancels a running fade-out and restores the cursor's
                    // alpha. fillAmount keeps its value because only a fade that completes resets
                    // it.
                    if (gazeFadeRoutine != null)
                    {
                        StopCoroutine(gazeFadeRoutine);
                        gazeFadeRoutine = null;
                        gazeImage.color = new Color(gazeImage.color.r, gazeImage.color.g, gazeImage.color.b, 1);
                    }
                }

                // A full cursor enters play mode, clears both choices, fades the cursor out and
                // fades the play controls in.
                if (gazeImage.fillAmount >= 1)
                {
                    isPlaying = true;
                    isGazing = false;
                    powerChosen = false;
                    directionChosen = false;
                    gazeFadeRoutine = StartCoroutine(FadeGazeOut());
                    StartCoroutine(FadePlayIn());
                }
            }
            else if (isGazing)
            {
                // Looking away starts the fade, and the fill returns to 0 only when that fade
                // finishes.
                gazeFadeRoutine = StartCoroutine(FadeGazeOut());
                isGazing = false;
            }
        }

        private void ResetBall()
        {
            if (!ballShot) return;

            // With ballBounceTime 5 and a shot at t = 12, the reset starts on the first frame
            // after t = 17.
            if (Time.time > timeSinceBallShot + ballBounceTime)
            {
                ballShot = false;
                collidersContainer.gameObject.SetActive(false);
                StartCoroutine(ResetBallTimed());
            }
        }

        private void ShootBall()
        {
            anim.SetTrigger("Rigidbody");
            // The animator is disabled so that the Rigidbody, not the animation, drives the
            // transform.
            anim.enabled = false;

            // A new Rigidbody is added for each shot and destroyed in ResetBallTimed. This local
            // hides the rb field.
            var rb = gameObject.AddComponent<Rigidbody>();

            //We lerp the bezier transform in this object and apply to the ball
            var lerpedPosition = Vector3.Lerp(dirLeftTransform.position, dirRightTransform.position, sliderDirection.value);
            var lerpedRotation = Quaternion.Lerp(dirLeftTransform.rotation, dirRightTransform.rotation, sliderDirection.value);
            dirFinalTransform.rotation = lerpedRotation;
            dirFinalTransform.position = lerpedPosition;

            rb.isKinematic = false;
            rb.useGravity = true;
            // The force is applied once with the default force mode and scales with the power
            // slider, so 0.5 gives a magnitude of 1000.
            rb.AddForce(dirFinalTransform.forward * (sliderPower.value * 2000));
            // Each integer component lies in -5..4 before it is scaled by 5000.
            rb.AddTorque(new Vector3(Random.Range(-5, 5), Random.Range(-5, 5), Random.Range(-5, 5)) * 5000);
            StartCoroutine(FadePlayOut());

            ballShot = true;
            timeSinceBallShot = Time.time;
            rbRemoved = false;

            collidersContainer.gameObject.SetActive(true);
        }

        public void PlayGame()
        {
            if (!enableGame) return;

            if (!isPlaying) return;

            // The flags are set by the raycast at the end of a frame, so the shot happens on the
            // next Update after the second choice.
            if (directionChosen && powerChosen)
            {
                ShootBall();

                isPlaying = false;
                directionChosen = false;
                powerChosen = false;
                StartCoroutine(FadePlayOut());
            }

            UpdateSliders();

            RaycastHit hit;
            if (Physics.Raycast(Camera.main.transform.position, Camera.main.transform.forward, out hit,
                Mathf.Infinity, interacionLayer, QueryTriggerInteraction.Ignore))
            {
                // The choice is made by the name of the hit GameObject, and a chosen slider stops
                // sweeping.
                if (hit.collider.gameObject.name == "Power") powerChosen = true;
                if (hit.collider.gameObject.name == "Direction") directionChosen = true;
            }
        }

        public void StartDone()
        {
            // Restarts the idle interval, so the next random idle comes idleInterval seconds after
            // this call.
            timeSinceLastIdle = Time.time;
        }

        public void IdleStart()
        {
            // Applies ballRotationFix as the local Euler rotation.
            transform.localEulerAngles = ballRotationFix;
        }

        //This updates the sliders graphic values, they're just a UI element
        public void UpdateSliders()
        {
            // Each slider ping-pongs between 0 and 1 one step per frame, 0.01 for power and 0.02
            // for direction, so direction crosses the range in 50 frames. Direction flips on the
            // frame after a bound is reached.
            if (!powerChosen)
            {
                if (sliderPowerUp)
                {
                    if (sliderPower.value < 1)
                        sliderPower.value += 0.01f;
                    else
                        sliderPowerUp = false;
                }
                else
                {
                    if (sliderPower.value > 0)
                        sliderPower.value -= 0.01f;
                    else
                        sliderPowerUp = true;
                }
            }

            if (!directionChosen)
            {
                if (sliderDirectionRight)
                {
                    if (sliderDirection.value < 1)
                        sliderDirection.value += 0.02f;
                    else
                        sliderDirectionRight = false;
                }
                else
                {
                    if (sliderDirection.value > 0)
                        sliderDirection.value -= 0.02f;
                    else
                        sliderDirectionRight = true;
                }
            }
        }

        //Fading coroutines
        //This manages the gaze cursor 
        private IEnumerator FadeGazeOut()
        {
            // The cursor loses 0.01 alpha per frame, about 100 frames from full. Afterwards the
            // fill is cleared and alpha set back to 1, ready for the next gaze.
            while (gazeImage.color.a > 0)
            {
                gazeImage.color = new Color(gazeImage.color.r, gazeImage.color.g, gazeImage.color.b,
                    gazeImage.color.a - 0.01f);
                yield return null;
            }

            gazeImage.fillAmount = 0;
            gazeImage.color = new Color(gazeImage.color.r, gazeImage.color.g, gazeImage.color.b, 1);
        }

        //This manages the play hover buttons
        private IEnumerator FadePlayOut()
        {
            // Alpha changes by 0.1 per frame, so a full fade takes about 10 frames.
            while (playGroup.alpha > 0)
            {
                playGroup.alpha -= 0.1f;
                yield return null;
            }
        }

        //This manages the play hover buttons
        private IEnumerator FadePlayIn()
        {
            while (playGroup.alpha < 1)
            {
                playGroup.alpha += 0.1f;
                yield return null;
            }
        }

        //After the ball has landed, this resets it to the original position and continues with the idle state
        private IEnumerator ResetBallTimed()
        {
            // The body is frozen and then destroyed. Destroy takes effect at the end of the frame,
            // so the pose is restored only after one yielded frame.
            var rb = gameObject.GetComponent<Rigidbody>();
            rb.isKinematic = true;
            rb.Sleep();
            rb.constraints = RigidbodyConstraints.FreezePosition | RigidbodyConstraints.FreezeRotation;
            Destroy(rb);

            yield return null;

            transform.position = new Vector3(originalPos.x, originalPos.y, originalPos.z);
            transform.rotation = originalRot;

            timeSinceLastIdle = Time.time;

            yield return null;
            // The animator is re-enabled a frame after the reposition and sent "Reset".
            anim.enabled = true;

            anim.SetTrigger("Reset");
        }

        private void OnCollisionEnter(Collision collision)
        {
            // Every collision plays the clip at volume 0.2.
            PlaySound(0.2f);
        }
    }
}
