/*
 * Drives a 2D physics car from input calls. GasDown/GasUp, TurboDown/TurboUp and the Turn methods
 * only set direction, torqueDirection and isTurboEnabled; FixedUpdate turns those flags into
 * force, torque and fuel or turbo use on each physics step. SetCar must run before driving: it
 * fills speed, fuel and turbo values from the GameData upgrade tables and sets isEnoughFuel and
 * isEnoughTurbo, and without those flags neither GasDown nor TurboDown has any effect. A coroutine
 * raycasts under the wheels to keep isGrounded current, which gates acceleration and the mid-air
 * levelling. A second coroutine ends the game through LevelController when the car idles below a
 * fifth of maxSpeed for two seconds.
 */
using System.Collections;
using UnityEngine;

public class CarController : MonoBehaviour
{
    [Space(15f)]
    [Header("Torque")]
    [Space(5f)]
    public float torqueForce = 4000f;
    [Space(15f)]
    [Header("Turbo")]
    [Space(5f)]
    public float maxTurboSpeed = 40f;
    public float turboPower = 2000f;
    public float maxTurboAmount = 20f;
    /// <summary>
    /// Turbo units used per second while turbo force is applied.
    /// </summary>
    public float turboBurnRate = 1f;
    [Space(15f)]
    [Header("Speed")]
    [Space(5f)]
    public float maxSpeed = 20f;
    public float acceleration = 50f;
    public float decceleration = 100f;
    /// <summary>
    /// Velocity multiplier applied on each grounded coasting step; at the default 50 physics steps
    /// per second, 0.97^50 leaves about 0.22 of the speed after one second.
    /// </summary>
    public float slowCoef = 0.97f;
    /// <summary>
    /// Added to acceleration in SetCar to give accelerationToHill.
    /// </summary>
    public float hillAccelerationCoef = 1f;
    public float fuelBurnRate = 1f;
    /// <summary>
    /// Burn rate while coasting or on turbo; SetCar sets it to 0 once the car's total upgrades
    /// reach 47.
    /// </summary>
    public float defaultFuelBurnRate = 0.2f;
    /// <summary>
    /// Target volume of the engine fade-in in PlayEngineSound.
    /// </summary>
    public float engineVolume = 0.55f;
    [HeaderAttribute("CarID")]
    [Space(5f)]
    [SpaceAttribute(15f)]
    public int carID;
    public float turboAmount;
    [HeaderAttribute("Fuel Settings")]
    [Space(5f)]
    [SpaceAttribute(15f)]
    public float fuelAmount;
    public float maxFuelAmount;
    [HeaderAttribute("Wheels")]
    [Space(5f)]
    [SpaceAttribute(15f)]
    public CircleCollider2D[] wheelColliders;
    public WheelJoint2D[] wheelJoint2Ds;
    public Rigidbody2D[] wheelRigidbodies;
    [HeaderAttribute("Center of Mass")]
    [Space(5f)]
    [SpaceAttribute(15f)]
    public Transform centerOfMass;
    [HeaderAttribute("Thruster Particle System")]
    [Space(5f)]
    [SpaceAttribute(15f)]
    public ParticleSystem thrusterParticleSystem;
    [HeaderAttribute("Cars rigidbody")]
    [Space(5f)]
    [SpaceAttribute(15f)]
    public Rigidbody2D _rigidbody2D;
    [HeaderAttribute("Car Upgrades")]
    [Space(5f)]
    [SpaceAttribute(15f)]
    public SpriteRenderer[] wheelSRs;
    public Sprite[] wheelSprites;
    public GameObject turbo;
    public GameObject[] armors;
    [HeaderAttribute("Gun")]
    [Space(5f)]
    [SpaceAttribute(15f)]
    public Gun gun;
    [HeaderAttribute("Wheel Particle Systems")]
    [Space(5f)]
    [SpaceAttribute(15f)]
    public ParticleSystem[] wheelParticleSystems;
    [HeaderAttribute("Audio Sources")]
    [Space(5f)]
    [SpaceAttribute(15f)]
    public AudioSource engineSound;
    public AudioSource turboSound;
    public float armor;
    /// <summary>
    /// Both reserve flags stay false until SetCar runs and go false for good when their reserve
    /// runs out in UseFuel or UseTurbo.
    /// </summary>
    private bool isEnoughTurbo;
    private bool isEnoughFuel;
    /// <summary>
    /// 1 while gas is held, otherwise 0.
    /// </summary>
    private int direction;
    /// <summary>
    /// 1 adds positive torque (TurnLeft), -1 negative torque (TurnRight), 0 none.
    /// </summary>
    private int torqueDirection;
    public bool isTurboEnabled;
    /// <summary>
    /// True until the first GasDown; while set, FixedUpdate applies no input and every input method
    /// except GasDown returns early.
    /// </summary>
    private bool firstStart = true;
    /// <summary>
    /// Wheel diameter in world units, used as the length of the ground raycasts.
    /// </summary>
    private float wheelSize;
    private LayerMask raycastLayerMask;
    /// <summary>
    /// Keeps WheelGroundDistanceChecker looping; StopCar clears it.
    /// </summary>
    private bool checkDistance;
    private bool isGrounded;
    /// <summary>
    /// Drive force built up while gas is held on the ground; it decays at half the acceleration
    /// rate elsewhere and is clamped at zero.
    /// </summary>
    private float power;
    private float accelerationToHill;
    private float slowSpeedLimit;
    private ParticleSystem.EmissionModule[] wheelPSEmissionModules;
    /// <summary>
    /// Suppresses the too-slow text while the car first gets going from rest; cleared once the car
    /// passes slowSpeedLimit or the gas is released.
    /// </summary>
    private bool firstTimeSlowText = true;
    /// <summary>
    /// Stops FixedUpdate from starting a second SlowChecker while one is running.
    /// </summary>
    private bool isSlowCheckCoroutineRunning;

    private void Start()
    {
        // EmissionModule values are handles into their particle systems, so writing rateOverTime
        // on these cached copies later still changes the systems.
        wheelPSEmissionModules = new ParticleSystem.EmissionModule[wheelParticleSystems.Length];

        for (int i = 0; i < this.wheelParticleSystems.Length; i++)
        {
            wheelPSEmissionModules[i] = this.wheelParticleSystems[i].emission;
        }

        // Layer mask for the wheel ground raycasts.
        raycastLayerMask = 5245440;

        // Example: radius 0.5, wheel scale 1 and car scale 0.8 give 0.4, doubled to a 0.8 ray
        // length; only the first wheel is measured.
        this.wheelSize = this.wheelColliders[0].radius * this.wheelColliders[0].transform.localScale.x * this.transform.localScale.x;

        this.wheelSize *= 2f;

        checkDistance = true;

        StartCoroutine(WheelGroundDistanceChecker());
        if (GameData.IsSoundsEnabled)
            PlayEngineSound();
    }
    private void FixedUpdate()
    {
        // After game over the car coasts to a stop: each step the velocity is multiplied by 0.965
        // and power decays, and the return below skips the rest of the method.
        if (LevelController.isGameover)
        {
            if (_rigidbody2D.velocity.magnitude > 0)
            {
                //slow down car if gameover
                if (power > 0)
                {
                    power = power - acceleration / 2f * Time.deltaTime;
                }
                else if (power < 0)
                {
                    power = 0f;
                }
                _rigidbody2D.velocity = _rigidbody2D.velocity * 0.965f;
            }
        }

        // Pitch runs from 0.8 at rest to 1.2 near maxSpeed, for example 1.0 at half speed; above
        // maxSpeed it keeps its last value.
        if (_rigidbody2D.velocity.magnitude < maxSpeed)
            engineSound.pitch = 0.8f + (_rigidbody2D.velocity.magnitude / maxSpeed) * 0.4f;

        // Before the first GasDown or after game over, only the pitch update above runs.
        if (LevelController.isGameover || firstStart) return;

        Vector3 vector;

        //apply torque
        if (torqueDirection == 1)
        {
            _rigidbody2D.AddTorque(torqueForce, ForceMode2D.Force);
            _rigidbody2D.angularVelocity = 0;
        }
        else if (torqueDirection == -1)
        {
            _rigidbody2D.AddTorque(-torqueForce, ForceMode2D.Force);
            _rigidbody2D.angularVelocity = 0;
        }

        //if turbo
        if (isTurboEnabled && isEnoughTurbo)
        {
            vector = transform.TransformDirection(Vector3.right);
            float coef = 1 - _rigidbody2D.velocity.magnitude / maxTurboSpeed;
            if (coef < 0)
                coef = 0f;
            _rigidbody2D.AddForce(vector * turboPower * coef);
            UseTurbo();
            UseFuel(defaultFuelBurnRate);
        }

        //if normal gear
        else if (direction == 1 && isEnoughFuel)
        {
            // Force is applied only below maxSpeed and with at least two wheels grounded; at
            // maxSpeed on the ground power is left unchanged.
            if (_rigidbody2D.velocity.magnitude < maxSpeed && isGrounded)
            {
                vector = transform.TransformDirection(Vector3.right);

                // Tilted between 20 and 80 degrees counts as a hill and uses accelerationToHill
                // instead of acceleration.
                if (transform.rotation.eulerAngles.z > 20f && transform.rotation.eulerAngles.z < 80f)
                {
                    power = power + accelerationToHill * Time.deltaTime;

                    if (power < 0)
                    {
                        power = 0;
                    }
                }
                else
                {
                    power = power + acceleration * Time.deltaTime;
                }

                // Power is not capped, so the force keeps growing on each step while gas is held
                // until speed reaches maxSpeed.
                Vector3 force = vector.normalized * power;
                _rigidbody2D.AddForce(force);
            }
            else if (!isGrounded)
            {
                if (power > 0)
                {
                    power = power - acceleration / 2f * Time.deltaTime;
                }
                else if (power < 0)
                {
                    power = 0f;
                }
            }
            // Fuel burns at the full rate while gas is held, even on steps that apply no force.
            UseFuel(fuelBurnRate);
        }
        else if (direction == 0)
        {
            //slow down car

            if (_rigidbody2D.velocity.magnitude > 0 && isGrounded)
            {
                if (power > 0)
                {
                    power = power - acceleration / 2f * Time.deltaTime;
                }
                else if (power < 0)
                {
                    power = 0f;
                }
                _rigidbody2D.velocity = _rigidbody2D.velocity * slowCoef;
            }
            UseFuel(defaultFuelBurnRate);
        }

        //too slow check
        if (_rigidbody2D.velocity.magnitude < slowSpeedLimit && !isSlowCheckCoroutineRunning)
        {
            if (!firstTimeSlowText)
                LevelController.Instance.ShowTooSlowText();
            StartCoroutine(SlowChecker());
        }
        else if (firstTimeSlowText) //first time you are slower than speed limit, no text appeared
        {
            if (_rigidbody2D.velocity.magnitude > slowSpeedLimit)
                firstTimeSlowText = false;
        }

        //orientate car
        if (isGrounded == false && isTurboEnabled == false && torqueDirection == 0)
        {
            Vector3 levelingAxis = Vector3.Project(Vector3.Cross(Quaternion.AngleAxis(_rigidbody2D.angularVelocity * Mathf.Rad2Deg * 0.025f, Vector3.forward) * this.transform.up, Vector3.up), this.transform.forward);
            _rigidbody2D.AddTorque(levelingAxis.z * 350 * Mathf.Sin(transform.localRotation.eulerAngles.z * Mathf.Deg2Rad));
        }
    }
    /// <summary>
    /// Counts frame time while the car stays slow with no gas and no turn; past two seconds it
    /// calls GameLost once and leaves. Any input or a speed above the limit ends it early, and the
    /// text is hidden either way.
    /// </summary>
    private IEnumerator SlowChecker()
    {
        isSlowCheckCoroutineRunning = true;

        bool stopCoroutine = false;

        float time = 0;
        while (_rigidbody2D.velocity.magnitude < slowSpeedLimit && !stopCoroutine && direction == 0 && torqueDirection == 0)
        {
            time += Time.deltaTime;
            if (time > 2f)
            {
                stopCoroutine = true;
                LevelController.Instance.GameLost();
            }
            yield return null;
        }

        isSlowCheckCoroutineRunning = false;
        LevelController.Instance.HideTooSlowText();
    }

    /// <summary>
    /// Runs at the end of each frame until StopCar clears checkDistance, casting a ray one wheel
    /// diameter down from each wheel center.
    /// </summary>
    private IEnumerator WheelGroundDistanceChecker()
    {
        RaycastHit2D[] hits = new RaycastHit2D[wheelRigidbodies.Length];

        while (checkDistance)
        {
            yield return new WaitForEndOfFrame();

            int inContactWith = 0;

            for (int i = 0; i < wheelRigidbodies.Length; i++)
            {
                hits[i] = Physics2D.Raycast(wheelRigidbodies[i].transform.position, Vector3.down, wheelSize, raycastLayerMask);

                if (hits[i])
                {
                    inContactWith++;
                    // Dust is emitted only when the wheel turns faster than 80 and the ground hit
                    // is not on layer 20 or the Obstacle layer; the rate is |angularVelocity| /
                    // 50, for example 400 gives 8 per second.
                    if (Mathf.Abs(wheelRigidbodies[i].angularVelocity) > 80 && hits[i].transform.gameObject.layer != 20 && hits[i].transform.gameObject.layer != (int)ELayers.Obstacle)
                        wheelPSEmissionModules[i].rateOverTime = Mathf.Abs(wheelRigidbodies[i].angularVelocity / 50f);
                    else
                        wheelPSEmissionModules[i].rateOverTime = 0;
                }
                else
                {
                    wheelPSEmissionModules[i].rateOverTime = 0;
                }
            }
            //check if at least two wheels are touching the ground and set isGrounded true if they are
            if (inContactWith >= 2)
                isGrounded = true;
            else
                isGrounded = false;

        }
    }

    /// <summary>
    /// Each upgrade level selects a column of the car's tables in updateData, with level 0 as the
    /// base column; row 0 holds the main value, and Engine row 1 and Turbo rows 1 and 2 hold the
    /// extra ones. Armor level N enables the first N armor objects, and wheel level L above 0 uses
    /// wheelSprites[L - 1].
    /// </summary>
    public void SetCar()
    {
        int armorCount = GameData.GetCarUpgradeLevel(carID, (int)GameData.CarUpgrades.Armor);
        for (int i = 0; i < armorCount; i++)
        {
            if (armorCount == 0)
                break;
            armors[i].SetActive(true);
        }

        int skinSheetIndx = GameData.GetCarUpgradeLevel(carID, (int)GameData.CarUpgrades.Wheel);
        for (int i = 0; i < wheelSRs.Length; i++)
        {
            if (skinSheetIndx == 0)
                break;
            wheelSRs[i].sprite = wheelSprites[skinSheetIndx - 1];
        }

        int turboLevel = GameData.GetCarUpgradeLevel(carID, (int)GameData.CarUpgrades.Turbo);
        if (turboLevel != 0)
        {
            turbo.SetActive(true);
        }

        int gunLevel = GameData.GetCarUpgradeLevel(carID, (int)GameData.CarUpgrades.Gun);
        if (gunLevel != 0)
        {
            gun.gameObject.SetActive(true);
        }


        CarUpdateData carUpdate = GameData.GetCarUpdate(carID);

        int engineLevel = GameData.GetCarUpgradeLevel(carID, (int)GameData.CarUpgrades.Engine);
        acceleration = carUpdate.updateData[(int)GameData.CarUpgrades.Engine][0, engineLevel];
        fuelBurnRate = carUpdate.updateData[(int)GameData.CarUpgrades.Engine][1, engineLevel];

        int tyreLevel = GameData.GetCarUpgradeLevel(carID, (int)GameData.CarUpgrades.Wheel);
        hillAccelerationCoef = carUpdate.updateData[(int)GameData.CarUpgrades.Wheel][0, tyreLevel];

        int bulletProofLevel = GameData.GetCarUpgradeLevel(carID, (int)GameData.CarUpgrades.Armor);
        armor = carUpdate.updateData[(int)GameData.CarUpgrades.Armor][0, bulletProofLevel];

        gun.bullets = (int)carUpdate.updateData[(int)GameData.CarUpgrades.Gun][0, gunLevel];

        int liquidCapacityLevel = GameData.GetCarUpgradeLevel(carID, (int)GameData.CarUpgrades.Fuel);
        maxFuelAmount = carUpdate.updateData[(int)GameData.CarUpgrades.Fuel][0, liquidCapacityLevel];
        fuelAmount = maxFuelAmount;

        int weightLevel = GameData.GetCarUpgradeLevel(carID, (int)GameData.CarUpgrades.Weight);
        // Sets a static value on LevelController, which affects code outside this car.
        LevelController.obstacleWeightsCoef = carUpdate.updateData[(int)GameData.CarUpgrades.Weight][0, weightLevel];

        int transmissionLevel = GameData.GetCarUpgradeLevel(carID, (int)GameData.CarUpgrades.Transmission);
        maxSpeed = carUpdate.updateData[(int)GameData.CarUpgrades.Transmission][0, transmissionLevel];

        // Turbo
        turboPower = carUpdate.updateData[(int)GameData.CarUpgrades.Turbo][0, turboLevel];
        maxTurboSpeed = carUpdate.updateData[(int)GameData.CarUpgrades.Turbo][1, turboLevel];
        maxTurboAmount = carUpdate.updateData[(int)GameData.CarUpgrades.Turbo][2, turboLevel];
        turboAmount = maxTurboAmount;
        // Example: maxSpeed 25 with maxTurboSpeed 20 becomes 35, so turbo can always push past
        // normal top speed.
        if (maxTurboSpeed <= maxSpeed)
            maxTurboSpeed = maxSpeed + 10;

        isEnoughFuel = true;
        isEnoughTurbo = true;

        // Example: maxSpeed 20 gives a too-slow limit of 4.
        slowSpeedLimit = maxSpeed * 0.2f;

        accelerationToHill = acceleration + hillAccelerationCoef;

        // Looks up the totals with GameData.ActualCarIndex, not this car's carID.
        if (GameData.GetTotalUpgrades(GameData.ActualCarIndex) >= 47)
            defaultFuelBurnRate = 0f;
    }
    public void GasDown()
    {
        if (LevelController.isGameover) return;

        // The first press starts the level timer and turns off every wheel joint motor, so the
        // wheels roll freely from then on.
        if (firstStart)
        {
            firstStart = false;
            LevelController.Instance.StartTimer();
            for (int i = 0; i < wheelJoint2Ds.Length; i++)
            {
                wheelJoint2Ds[i].useMotor = false;
            }
        }

        // With no fuel the press only shows the message, and direction keeps its last value.
        if (!isEnoughFuel)
        {
            LevelController.Instance.ShowNoFuelText();
            return;
        }

        direction = 1;
    }
    public void GasUp()
    {
        if (LevelController.isGameover || firstStart) return;

        direction = 0;

        // Releasing the gas also enables the too-slow text, even if the car never passed the
        // limit.
        if (firstTimeSlowText)
            firstTimeSlowText = false;
    }
    public void TurboDown()
    {
        if (LevelController.isGameover || firstStart) return;

        if (!isEnoughTurbo)
        {
            LevelController.Instance.ShowNoTurboText();
            return;
        }
        // Turbo sound starts only when turbo was off, so a repeated press does not restart it.
        if (!isTurboEnabled && GameData.IsSoundsEnabled)
            PlayTurboSound();

        isTurboEnabled = true;
        thrusterParticleSystem.Play();
        // Gas is dropped, so after turbo is released the car coasts until GasDown is called again.
        direction = 0;
    }
    public void TurboUp()
    {
        if (LevelController.isGameover || firstStart) return;

        thrusterParticleSystem.Clear();
        thrusterParticleSystem.Stop();

        if (isTurboEnabled && GameData.IsSoundsEnabled)
            StopTurboSound();

        isTurboEnabled = false;
    }
    public void TurnLeft()
    {
        if (LevelController.isGameover || firstStart) return;
        // Turning is allowed while either fuel or turbo remains.
        if (isEnoughFuel || isEnoughTurbo)
            torqueDirection = 1;
    }
    public void TurnRight()
    {
        if (LevelController.isGameover || firstStart) return;
        if (isEnoughFuel || isEnoughTurbo)
            torqueDirection = -1;
    }
    public void TurnUp()
    {
        if (LevelController.isGameover || firstStart) return;
        torqueDirection = 0;
    }

    /// <summary>
    /// Clears all input, stops the effects and ends the ground-check loop at its next pass;
    /// firstStart is left as it is.
    /// </summary>
    public void StopCar()
    {
        this.torqueDirection = 0;
        this.direction = 0;
        this.isTurboEnabled = false;
        if (thrusterParticleSystem.isPlaying)
        {
            thrusterParticleSystem.Clear();
            thrusterParticleSystem.Stop();
        }
        for (int i = 0; i < wheelParticleSystems.Length; i++)
        {
            if (wheelParticleSystems[i].isPlaying)
                wheelParticleSystems[i].Stop();
        }
        checkDistance = false;

        if (GameData.IsSoundsEnabled)
        {
            turboSound.Stop();
            StopEngineSound();
        }
    }

    public void PlayEngineSound()
    {
        // Any tween on this gameObject is cancelled first, including a fade-out whose completion
        // would stop the sound, then the volume fades from its current value to engineVolume over
        // 0.6 s.
        if (LeanTween.isTweening(gameObject))
            LeanTween.cancel(gameObject);

        engineSound.Play();
        LeanTween.value(gameObject, engineSound.volume, engineVolume, 0.6f).setOnUpdate((float volume) =>
        {
            engineSound.volume = volume;
        });
    }
    public void StopEngineSound()
    {
        if (LeanTween.isTweening(gameObject))
            LeanTween.cancel(gameObject);

        // Fades from the current volume to zero over 0.6 s and stops the source only when the fade
        // completes.
        LeanTween.value(gameObject, engineSound.volume, 0f, 0.6f).setOnUpdate((float volume) =>
        {
            engineSound.volume = volume;
        }).setOnComplete(() =>
        {
            engineSound.Stop();
        });
    }

    public void PlayTurboSound()
    {
        turboSound.Play();
        LeanTween.value(turboSound.volume, 1.5f, 0.5f).setOnUpdate((float volume) =>
        {
            turboSound.volume = volume;
        });
    }
    public void StopTurboSound()
    {
        LeanTween.value(gameObject, turboSound.volume, 0f, 0.5f).setOnUpdate((float volume) =>
        {
            turboSound.volume = volume;
        }).setOnComplete(() =>
        {
            turboSound.Stop();
        });
    }

    /// <summary>
    /// Fuel drops by burnRate times the step time and can dip below zero for one step; on the next
    /// call it is clamped to 0, gas is dropped and the message is shown. Example: 0.01 left at rate
    /// 1 and a 0.02 s step gives -0.01, then 0.
    /// </summary>
    public void UseFuel(float burnRate)
    {
        if (isEnoughFuel)
        {
            if (fuelAmount > 0)
            {
                fuelAmount = fuelAmount - burnRate * Time.deltaTime;
            }
            else
            {
                fuelAmount = 0f;
                isEnoughFuel = false;
                direction = 0;
                LevelController.Instance.ShowNoFuelText();
            }
        }
    }
    /// <summary>
    /// Same pattern as UseFuel; when turbo runs out it also stops the thruster and its sound and
    /// turns turbo off for good.
    /// </summary>
    public void UseTurbo()
    {
        if (!isEnoughTurbo)
            return;
        if (turboAmount > 0)
        {
            turboAmount = turboAmount - turboBurnRate * Time.deltaTime;
        }
        else
        {
            if (thrusterParticleSystem.isPlaying)
            {
                thrusterParticleSystem.Clear();
                thrusterParticleSystem.Stop();
                if (GameData.IsSoundsEnabled)
                {
                    StopTurboSound();
                }
            }
            turboAmount = 0f;
            isEnoughTurbo = false;
            isTurboEnabled = false;
            LevelController.Instance.ShowNoTurboText();
        }
    }
}
