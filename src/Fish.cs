/*
 * Field tile holding a coloured fish that may be covered by blockers: crab, sand, oil, conch,
 * aquarium, seaweed or eel. It may also carry a super type and an echinus step counter. Damage
 * entry points first send the hit to an eel when one applies. Otherwise they start a coroutine
 * that removes one blocker layer per hit in a fixed priority order, and the fish itself is hit
 * only when nothing covers it. Each coroutine ends by calling the destroyer's OnSingleTileDamaged
 * after a short delay. Setters update a flag and its graphics, and selection and back-field checks
 * read those same flags.
 */
using UnityEngine;
using System.Collections;

public class Fish : SelectableItem
{
    /// <summary>
    /// Special combination shape this fish carries; Simple means none. RefreshGraphics reads it to
    /// pick the indicator animation, and PerformDamage reads it to pick the lightning emitted on
    /// destruction.
    /// </summary>
    public FigureType _superType;
    public tk2dSpriteAnimator SpriteSuperIndicatior;
    public GameObject Package;
    public tk2dSpriteAnimator AquariumAnimator;
    public tk2dSprite ConchGraphics;
    public Animator ConchAnimator;
    public GameObject OilGraphics;
    public GameObject SeaweedGraphics;
    public MeshNumbersController EchinusText;

    private bool _isInPackage;
    /// <summary>
    /// Remaining aquarium hits; the fish counts as in an aquarium while this is above zero.
    /// </summary>
    private int _aquariumLevel;
    /// <summary>
    /// Conch layers. At 1 it shows the sand sprite when _isOnSand is set, or the plain conch
    /// otherwise; 2 and 3 show thicker conch sprites.
    /// </summary>
    private int _conchLevel;
    private bool _isInOil;
    private bool _isOnStar;
    private bool _isOnSand;
    private bool _isOnCrab;
    private bool _isOnSeaweed;
    private bool _isEchinusAnimated;
    /// <summary>
    /// Pulse clock advanced by Update while _isEchinusAnimated is set; it stops once it reaches
    /// _echinusTimerMax.
    /// </summary>
    private float _echinusTimer;
    private float _echinusTimerMax;
    private float _echinusAnimationScale;
    /// <summary>
    /// -1 marks a fish that is not an echinus; IsEchinus needs a value above zero, so 0 also reads
    /// as not an echinus.
    /// </summary>
    private int _echinusSteps = -1;

    [SerializeField] private GameObject starIndication;
    /// <summary>
    /// Index 0 is used for red, blue, orange and white fish, and index 1 for all other types, so
    /// the array needs at least two entries.
    /// </summary>
    [SerializeField] private Vector3[] starIndictaionPositions;

    private bool _isOnEel;

    private const string CROSS_SPAWN_ANIMATION_NAME = "CrossSpawn";
    private const string RUNFISH_SPAWN_ANIMATION_NAME = "SuperLongSpawn";

    /// <summary>
    /// If the fish sits on an eel that this fish does not block, the hit goes to the eel and the
    /// fish is untouched. If GetEel finds no eel, the fish takes normal damage.
    /// </summary>
    public override void Damage(TilesDestroyer destroyer)
    {
        // Stored so the coroutine can report back to this destroyer when it finishes.
        _currentDestroyer = destroyer;
        if (IsOnEel())
        {
            if (!Eel.IsBlockedBy(this))
            {
                Eel eel = MyFieldController.GetEel(Coords);
                if(eel != null)
                {
                    eel.Damage(_currentDestroyer);
                    return;
                }
            }
        }
        StartCoroutine(PerformDamage(false));
    }

    /// <summary>
    /// Near damage only strips the outer blockers; it never destroys the fish and always reports it
    /// as not removed.
    /// </summary>
    public override void DamageAsNearItem(TilesDestroyer destroyer)
    {
        _currentDestroyer = destroyer;
        StartCoroutine(PerformNearDamage());
    }

    /// <summary>
    /// Same eel routing as Damage, but PerformDamage(true) reports and counts the fish without
    /// hiding it or marking the tile as removed.
    /// </summary>
    public override void DamageAsCenter(TilesDestroyer destroyer)
    {
        _currentDestroyer = destroyer;
        if(IsOnEel())
        {
            if (!Eel.IsBlockedBy(this))
            {
                Eel eel = MyFieldController.GetEel(Coords);
                if (eel != null)
                {
                    eel.Damage(_currentDestroyer);
                    return;
                }
            }
        }
        StartCoroutine(PerformDamage(true));
    }

    /// <summary>
    /// With playSound set, SuperLong plays SuperLongCombine and every other type plays
    /// SuperCombine.
    /// </summary>
    public void ChangeSuperType(FigureType type, bool playSound = true, bool animated=false)
    {
        _superType = type;
        if (playSound)
        {
            SoundType sound = (type == FigureType.SuperLong) ? SoundType.SuperLongCombine : SoundType.SuperCombine;
            SoundManager.PlaySound(sound);
        }
        if(animated)
        {
            ChangeSuperTileGraphicsAnimated(type);
        }
        else
        {
            RefreshGraphics();
        }
    }

    /// <summary>
    /// Cross and SuperLong first play a spawn clip, and RefreshGraphics then swaps in the steady
    /// indicator when the clip completes. AnimationCompleted is assigned rather than added, so it
    /// replaces any earlier handler. SuperLong also hides the fish sprite while the clip plays.
    /// Other types refresh at once.
    /// </summary>
    private void ChangeSuperTileGraphicsAnimated(FigureType type)
    {
        switch(type)
        {
            case FigureType.Cross:
                SpriteSuperIndicatior.gameObject.SetActive(true);
                SpriteSuperIndicatior.Play(CROSS_SPAWN_ANIMATION_NAME);
                SpriteSuperIndicatior.AnimationCompleted = (x, y) => { RefreshGraphics(); };
                break;
            case FigureType.SuperLong:
                MainSprite.GetComponent<Renderer>().enabled = false;
                SpriteSuperIndicatior.gameObject.SetActive(true);
                SpriteSuperIndicatior.Play(RUNFISH_SPAWN_ANIMATION_NAME);
                SpriteSuperIndicatior.AnimationCompleted = (x, y) => { RefreshGraphics(); };
                break;
            default:
                RefreshGraphics();
                break;
        }
    }

    /// <summary>
    /// Turns the fish into a RunFish only when its super type is SuperLong. RefreshGraphics has no
    /// RunFish colour case, and its SuperLong branch keeps the main sprite hidden.
    /// </summary>
    public void CommitSuperLong()
    {
        if(_superType == FigureType.SuperLong)
        {
            Type = ItemType.RunFish;
        }
    }

    void OnMouseUp()
    {
    }

    public FigureType GetSuperType()
    {
        return _superType;
    }

    /// <summary>
    /// The echinus pulse runs the timer at twice real time and sets scale to 1 +
    /// scale·|sin(2π·timer)|. For example, with max 0.3 and scale 0.2, the scale is 1.2 at timer
    /// 0.25, and the pulse ends after about 0.15 s real time. It then resets the scale and
    /// refreshes the graphics.
    /// </summary>
    protected override void Update()
    {
        base.Update();
        if (_isEchinusAnimated)
        {
            if(_echinusTimer < _echinusTimerMax)
            {
                _echinusTimer += Time.deltaTime * 2.0f;
                MainSprite.scale = Vector3.one + Vector3.one * _echinusAnimationScale * Mathf.Abs(Mathf.Sin(_echinusTimer * Mathf.PI * 2.0f));
            }
            else
            {
                _echinusTimer = 0;
                _isEchinusAnimated = false;
                MainSprite.scale = Vector3.one;
                RefreshGraphics();
            }
        }
    }

    public override void Move(ItemCoords target, ItemsMoveController currentController)
    {
        base.Move(target, currentController);
    }

    /// <summary>
    /// Sprite name is prefix plus colour: an echinus blue fish gives "echinus_blue", or "bomb_blue"
    /// in the March2016 special mode. The renderer is re-enabled here and then hidden again for
    /// conch or SuperLong.
    /// </summary>
    protected override void RefreshGraphics()
    {
        string prefix = string.Empty;
        if(IsEchinus())
        {
            prefix = "echinus_";
            if (AppController.GetInstance().SpecialMode == SpecialSeasonMode.March2016)
            {
                prefix = "bomb_";
            }
        }
        switch (Type)
        {
            case ItemType.FishRed:
                MainSprite.SetSprite(prefix + "red");
                break;
            case ItemType.FishGreen:
                MainSprite.SetSprite(prefix + "green");
                break;
            case ItemType.FishBlue:
                MainSprite.SetSprite(prefix + "blue");
                break;
            case ItemType.FishYellow:
                MainSprite.SetSprite(prefix + "yellow");
                break;
            case ItemType.FishPurple:
                MainSprite.SetSprite(prefix + "purple");
                break;
            case ItemType.FishOrange:
                MainSprite.SetSprite(prefix + "orange");
                break;
            case ItemType.FishWhite:
                MainSprite.SetSprite(prefix + "white");
                break;
        }
        RefreshEchinusText();
        MainSprite.GetComponent<Renderer>().enabled = true;

        if(IsInConch())
        {
            MainSprite.GetComponent<Renderer>().enabled = false;
        }
        // Rotation is reset first so that only LongVertical ends up rotated; it reuses the
        // horizontal clip turned 90 degrees. Super types not listed below leave the indicator's
        // active state and clip unchanged.
        SpriteSuperIndicatior.transform.rotation = Quaternion.identity;
        switch (_superType)
        {
            case FigureType.Cross:
                SpriteSuperIndicatior.gameObject.SetActive(true);
                SpriteSuperIndicatior.Play("LightBoth");
                break;
            case FigureType.LongHorizontal:
                SpriteSuperIndicatior.gameObject.SetActive(true);
                SpriteSuperIndicatior.Play("LightHorizontal");
                break;
            case FigureType.LongVertical:
                SpriteSuperIndicatior.gameObject.SetActive(true);
                SpriteSuperIndicatior.Play("LightHorizontal");
                SpriteSuperIndicatior.transform.rotation = Quaternion.Euler(0, 0, 90);
                break;
            case FigureType.SuperLong:
                MainSprite.GetComponent<Renderer>().enabled = false;
                SpriteSuperIndicatior.Play("SuperLong");
                SpriteSuperIndicatior.gameObject.SetActive(true);
                break;
            case FigureType.Simple:
                SpriteSuperIndicatior.gameObject.SetActive(false);
                break;
        }
    }

    /// <summary>
    /// Besides the base reset, this drops the super type, restores the sprite scale and stops any
    /// echinus pulse.
    /// </summary>
    protected override void ClearType()
    {
        base.ClearType();
        _superType = FigureType.Simple;
        MainSprite.scale = Vector3.one;
        _isEchinusAnimated = false;
    }

    /// <summary>
    /// Each hit removes at most one layer, in this order: crab, sand, oil, conch, aquarium,
    /// seaweed. Only when none applies, and the fish is not already destroyed, is the fish itself
    /// hit. The destroy flag becomes true only in the non-center branch.
    /// </summary>
    IEnumerator PerformDamage(bool asCenter)
    {
        bool destroy = false;
        // When the crab flag is set but no crab is found at these coords, both the crab and sand
        // flags are cleared instead.
        if (_isOnCrab)
        {
            Crab crab = MyFieldController.GetCrab(Coords);
            if (crab != null)
            {
                crab.Damage(_currentDestroyer);
            }
            else
            {
                SetCrabState(false);
                SetSandState(false);
            }
        }
        else if (_isOnSand)
        {
            SetSandState(false);
        }
        else if (IsInOil())
        {
            SoundManager.PlaySound(SoundType.Sand);
            SetOilState(false);
            MyFieldController.OnOilDamaged();
        }
        else if (IsInConch())
        {
            // IsInConch is true for grinch objects whatever their conch level, so their hits go to
            // the octopus at these coords.
            if (IsGrinchObject)
            {
                MyFieldController.DamageOctopus(Coords);
            }
            else
            {
                MyFieldController.ParticlesController.EmmitConch(Coords, _conchLevel);
                DecreaseConchLevel();
                SoundManager.PlaySound(SoundType.Crate);
            }
        }
        else if (IsInAquarium())
        {
            SoundManager.PlaySound(SoundType.Metal);
            DamageAquarium();
        }
        else if (IsOnSeaweed())
        {
            SoundManager.PlaySound(SoundType.Sand);
            SetSeaweedState(false);
            MyFieldController.TaskController.ReportSeaweedDestroyed(this);
            MyFieldController.OnSeaweedDamaged();
        }
        else if (!_destroyed)
        {
            if (IsEchinus())
            {
                SoundManager.PlaySound(SoundType.Bug);
            }
            // As center, the fish counts toward seahorse steps, petard hits and tasks, and a
            // SuperLong becomes a RunFish. Its sprite stays visible and destroy stays false, so
            // the tile is not reported as removed.
            if (asCenter)
            {
                if (!_destroyed)
                {
                    MyFieldController.AddSeahorseStepCount(1);
                    MyFieldController.AddPetardsHit(Type, 1);
                    MyFieldController.TaskController.ReportFishDestroyed(this);
                }
                if (_superType == FigureType.SuperLong)
                {
                    if (Type != ItemType.RunFish)
                    {
                        CommitSuperLong();
                    }
                }
                ClearEchinus();
                SetPackageState(false);
                SetStarState(false);
            }
            else
            {
                // Normal destruction is counted only once because of the _destroyed guard. The
                // sprite is hidden, and the package and star overlays are cleared.
                if (!_destroyed)
                {
                    MyFieldController.AddSeahorseStepCount(1);
                    MyFieldController.AddPetardsHit(Type, 1);
                    MyFieldController.TaskController.ReportFishDestroyed(this);
                    _destroyed = true;
                }
                ClearEchinus();
                MainSprite.GetComponent<Renderer>().enabled = false;
                destroy = true;
                SetPackageState(false);
                SetStarState(false);
            }
        }
        // Bubbles are emitted on every hit, including hits that only remove a blocker.
        MyFieldController.ParticlesController.EmitBubbles(Coords);
        // Lightning fires only when the fish is really removed. It is bounded by the clamp and
        // maxSize arrays from GetTilesToSidesWithCoral. A super effect adds 0.5 s, giving 0.6 s
        // before the report instead of 0.1 s.
        if (!asCenter && destroy)
        {
            bool superEffect = false;
            SpriteSuperIndicatior.gameObject.SetActive(false);
            int[] clamp;
            int[] maxSize;
            MyFieldController.GetTilesToSidesWithCoral(Coords, out clamp, out maxSize);
            switch (_superType)
            {
                case FigureType.Cross:
                        MyFieldController.ParticlesController.EmmitLigtning(Coords, LightType.Cross, clamp, maxSize);
                        superEffect = true;
                    break;
                case FigureType.LongHorizontal:
                        MyFieldController.ParticlesController.EmmitLigtning(Coords, LightType.Horizontal, clamp, maxSize);
                        superEffect = true;
                    break;
                case FigureType.LongVertical:
                        MyFieldController.ParticlesController.EmmitLigtning(Coords, LightType.Vertical, clamp, maxSize);
                        superEffect = true;
                    break;
                case FigureType.EigthStar:
                        MyFieldController.ParticlesController.EmmitLigtning(Coords, LightType.Eight, clamp, maxSize);
                        superEffect = true;
                    break;
                case FigureType.SixStarHorizontal:
                        MyFieldController.ParticlesController.EmmitLigtning(Coords, LightType.SixHorizontal, clamp, maxSize);
                        superEffect = true;
                    break;
                case FigureType.SixStarVertical:
                        MyFieldController.ParticlesController.EmmitLigtning(Coords, LightType.SixVertical, clamp, maxSize);
                        superEffect = true;
                    break;
            }
            if (superEffect)
            {
                yield return new WaitForSeconds(0.5f);
            }
        }

        yield return new WaitForSeconds(0.1f);
        // Tells the destroyer whether the fish was removed by this hit.
        _currentDestroyer.OnSingleTileDamaged(this, destroy);
    }

    /// <summary>
    /// Uses the same crab, sand, oil and conch order as PerformDamage but stops there: aquarium,
    /// seaweed and the fish itself are unaffected. The report comes after 0.3 s.
    /// </summary>
    IEnumerator PerformNearDamage()
    {
        if (_isOnCrab)
        {
            Crab crab = MyFieldController.GetCrab(Coords);
            if (crab != null)
            {
                crab.Damage(_currentDestroyer);
            }
            else
            {
                SetCrabState(false);
                SetSandState(false);
            }
        }
        else if (IsOnSand())
        {
            SetSandState(false);
        }
        else if (IsInOil())
        {
            SetOilState(false);
            MyFieldController.OnOilDamaged();
            SoundManager.PlaySound(SoundType.Sand);
        }
        else if (IsInConch())
        {
            if (IsGrinchObject)
            {
                MyFieldController.DamageOctopus(Coords);
            }
            else
            {
                MyFieldController.ParticlesController.EmmitConch(Coords, _conchLevel);
                DecreaseConchLevel();
                SoundManager.PlaySound(SoundType.Crate);
            }
        }

        yield return new WaitForSeconds(0.3f);
        _currentDestroyer.OnSingleTileDamaged(this, false);
    }

    public bool IsInPackage()
    {
        return _isInPackage;
    }

    private void RefreshPackageGraphics()
    {
        if (_isInPackage)
        {
            Package.SetActive(true);
        }
        else
        {
            Package.SetActive(false);
        }
    }

    public void SetPackageState(bool isEnabled)
    {
        _isInPackage = isEnabled;
        RefreshPackageGraphics();
    }

    public bool IsOnStar()
    {
        return _isOnStar;
    }

    /// <summary>
    /// The star overlay follows the flag, and its position is chosen by fish colour from
    /// starIndictaionPositions.
    /// </summary>
    private void RefreshStarGraphics()
    {
        if (_isOnStar)
        {
            starIndication.SetActive(true);
        }
        else
        {
            starIndication.SetActive(false);
        }
        Transform trans = starIndication.GetComponent<Transform>();
        if (Type == ItemType.FishRed || Type == ItemType.FishBlue || Type == ItemType.FishOrange || Type == ItemType.FishWhite)
        {
            trans.localPosition = starIndictaionPositions[0];
        }
        else
        {
            trans.localPosition = starIndictaionPositions[1];
        }
    }

    /// <summary>
    /// Uses the same colour rule as RefreshStarGraphics, so callers get the position where the star
    /// overlay sits.
    /// </summary>
    public Vector3 GetStarLocalPosition()
    {
        if (Type == ItemType.FishRed || Type == ItemType.FishBlue || Type == ItemType.FishOrange || Type == ItemType.FishWhite)
        {
            return starIndictaionPositions[0];
        }
        else
        {
            return starIndictaionPositions[1];
        }
    }

    public void SetStarState(bool isEnabled)
    {
        _isOnStar = isEnabled;
        RefreshStarGraphics();
    }

    public bool IsInAquarium()
    {
        return _aquariumLevel > 0 ;
    }

    /// <summary>
    /// The clip is chosen before the decrement. At level 2 it plays "AquariumBeltBreak" and drops
    /// to 1; at level 1 it plays "AquariumBreak" and drops to 0. Only at 0 does it subscribe the
    /// handler that hides the aquarium when that clip completes.
    /// </summary>
    public void DamageAquarium()
    {
        AquariumAnimator.Play(GetAquariumAnimationName());
        AquariumAnimator.Resume();
        _aquariumLevel--;
        if (_aquariumLevel == 0)
        {
            AquariumAnimator.AnimationCompleted += OnAquariumAnimationFinished;
        }
    }

    /// <summary>
    /// Level 0 hides the aquarium. Otherwise the clip for this level is started and paused until
    /// DamageAquarium resumes it.
    /// </summary>
    public void SetAquariumState(int level)
    {
        _aquariumLevel = level;
        if(level == 0)
        {
            AquariumAnimator.gameObject.SetActive(false);
            return;
        }
        AquariumAnimator.gameObject.SetActive(true);
        AquariumAnimator.Play(GetAquariumAnimationName());
        AquariumAnimator.Pause();
    }

    /// <summary>
    /// Returns early when the state is unchanged, so the appear animation is not replayed. Sand is
    /// stored as conch level 1, so clearing it sets the conch level to 0. Turning the animator off
    /// and restoring the scale removes any leftover AppearScaling scale.
    /// </summary>
    public void SetSandState(bool isActive, bool withAnimation = true)
    {
        if (_isOnSand == isActive) return;
    
        _isOnSand = isActive;

        if (isActive)
        {
            if (withAnimation)
            {
                ConchAnimator.enabled = true;
                ConchAnimator.Play("AppearScaling");
            }
            SetConchLevel(1);
        }
        else
        {
            SetConchLevel(0);
            ConchAnimator.enabled = false;
            ConchGraphics.scale = Vector3.one;
        }
    }

    /// <summary>
    /// Only sets the flag; crab graphics are not handled here.
    /// </summary>
    public void SetCrabState(bool state)
    {
        _isOnCrab = state;
    }

    public bool IsOnCrab()
    {
        return _isOnCrab;
    }

    public bool IsOnSand()
    {
        return _isOnSand;
    }

    /// <summary>
    /// Level 2 maps to the belt-break clip; every other level uses "AquariumBreak".
    /// </summary>
    private string GetAquariumAnimationName()
    {
        switch (_aquariumLevel)
        {
            case 2:
                return "AquariumBeltBreak";
            case 0:
            case 1:
                return "AquariumBreak";
        }
        return "AquariumBreak";
    }

    /// <summary>
    /// Unsubscribes itself so it runs once per final break.
    /// </summary>
    private void OnAquariumAnimationFinished(tk2dSpriteAnimator animator, tk2dSpriteAnimationClip clip)
    {
        AquariumAnimator.AnimationCompleted -= OnAquariumAnimationFinished;
        AquariumAnimator.gameObject.SetActive(false);
    }

    /// <summary>
    /// Grinch objects are not made visible here, though their main sprite is still hidden. When
    /// uncovered, the fish sprite is shown again unless the fish is a RunFish. Levels outside 1 to
    /// 3 keep the previous conch sprite.
    /// </summary>
    private void RefreshConchGraphics()
    {
        if (IsInConch())
        {
            if(!IsGrinchObject)
            {
                ConchGraphics.gameObject.SetActive(true);
            }
            switch (_conchLevel)
            {
                case 1:
                    if (_isOnSand)
                    {
                        ConchGraphics.SetSprite("sand");
                    }
                    else
                    {
                        ConchGraphics.SetSprite("conch");
                    }
                    break;
                case 2:
                    ConchGraphics.SetSprite("conch_2");
                    break;
                case 3:
                    ConchGraphics.SetSprite("conch_3");
                    break;
            }
            MainSprite.GetComponent<Renderer>().enabled = false;
        }
        else
        {
            ConchGraphics.gameObject.SetActive(false);
            if (Type != ItemType.RunFish)
            {
                MainSprite.GetComponent<Renderer>().enabled = true;
            }
        }
    }

    public void SetConchLevel(int level)
    {
        _conchLevel = level;
        RefreshConchGraphics();
    }

    /// <summary>
    /// Clamped at zero, so extra hits cannot push the level negative.
    /// </summary>
    public void DecreaseConchLevel()
    {
        _conchLevel--;
        if (_conchLevel < 0)
            _conchLevel = 0;
        RefreshConchGraphics();
    }

    /// <summary>
    /// Grinch objects count as in a conch at any level, so they block selection and near damage.
    /// </summary>
    public bool IsInConch()
    {
        return _conchLevel > 0 || IsGrinchObject;
    }

    public bool IsInOil()
    {
        return _isInOil;
    }

    public void SetOilState(bool enabled)
    {
        _isInOil = enabled;
        RefreshOilGraphics();
    }

    private void RefreshOilGraphics()
    {
        if (_isInOil)
        {
            OilGraphics.SetActive(true);
        }
        else
        {
            OilGraphics.SetActive(false);
        }
    }

    public bool IsOnSeaweed()
    {
        return _isOnSeaweed;
    }

    public void SetSeaweedState(bool enabled)
    {
        _isOnSeaweed = enabled;
        RefreshSeaweedGraphics();
    }

    private void RefreshSeaweedGraphics()
    {
        if (_isOnSeaweed)
        {
            SeaweedGraphics.SetActive(true);
        }
        else
        {
            SeaweedGraphics.SetActive(false);
        }
    }

    /// <summary>
    /// A value above zero makes the fish an echinus; RefreshGraphics then swaps the sprite prefix
    /// and shows the counter.
    /// </summary>
    public void SetEchinusState(int echinusSteps)
    {
        _echinusSteps = echinusSteps;
        RefreshGraphics();
    }

    public void AddEchinusSteps(int echinusSteps)
    {
        _echinusSteps += echinusSteps;
        RefreshGraphics();
    }

    private void ClearEchinus()
    {
        _echinusSteps = -1;
        RefreshGraphics();
    }

    public int GetEchinusSteps()
    {
        return _echinusSteps;
    }

    public bool IsEchinus()
    {
        return _echinusSteps > 0;
    }

    /// <summary>
    /// Returns true once the counter reaches zero or below. Otherwise it starts a 0.3/0.2 pulse and
    /// returns false. For example, 2 becomes 1 with a pulse and returns false; the next call makes
    /// 0 and returns true without pulsing.
    /// </summary>
    public bool DecreaseEchinus()
    {
        _echinusSteps--;
        if (_echinusSteps > 0)
        {
            AnimateEchinus(0.3f, 0.2f);
            return false;
        }
        return true;
    }

   /// <summary>
   /// The timer is not reset here, so a call made during a pulse continues from the current timer
   /// value.
   /// </summary>
   public void AnimateEchinus(float maxTimer, float scale = 0.2f)
    {
        _isEchinusAnimated = true;
        _echinusTimerMax = maxTimer;
        _echinusAnimationScale = scale;
    }

    public bool IsEchinusAnimated()
    {
        return _isEchinusAnimated;
    }

    /// <summary>
    /// Deactivates the GameObjects themselves; RefreshGraphics only toggles the main renderer and
    /// does not reactivate them.
    /// </summary>
    public void PrepareEchinusExplode()
    {
        MainSprite.gameObject.SetActive(false);
        EchinusText.gameObject.SetActive(false);
    }

    /// <summary>
    /// The counter is shown only while the step count is above zero.
    /// </summary>
    public void RefreshEchinusText()
    {
        if(IsEchinus())
        {
            EchinusText.gameObject.SetActive(true);
            EchinusText.SetNumber(_echinusSteps);
        }
        else
        {
            EchinusText.gameObject.SetActive(false);
        }
    }

    public bool IsOnEel()
    {
        return _isOnEel;
    }

    /// <summary>
    /// Only sets the flag; eel visuals are not handled here.
    /// </summary>
    public void SetEelState(bool isOnEel)
    {
        _isOnEel = isOnEel;
    }

    /// <summary>
    /// Selection is blocked by locked input or any covering layer. Sand blocks through IsInConch,
    /// because it sets conch level 1.
    /// </summary>
    protected override bool IsCanSelect()
    {
        return (!MyFieldController.GetInputLockedState() && 
            !IsInAquarium() && 
            !IsInConch() && 
            !IsInOil() &&
            !IsOnEel() && 
            !IsOnSeaweed());
    }

    /// <summary>
    /// With zero prior hits the full check applies. Otherwise only conch and aquarium depth count.
    /// For example, conch 2 and aquarium 0 give false for one prior hit and true for two.
    /// </summary>
    public bool IsCanDamageBackField(int alreadyHittedCount)
    {
        if(alreadyHittedCount == 0)
        {
            return IsCanDamageBackField();
        }
        if(_conchLevel <= alreadyHittedCount && _aquariumLevel <= alreadyHittedCount)
        {
            return true;
        }
        return false;
        
    }

    public override bool IsCanDamageBackField()
    {
        return !(IsInOil()||
            IsInConch()||
            IsInAquarium()||
            IsOnEel()||
            IsOnSeaweed()
            );
    }

    /// <summary>
    /// Matches exactly the super types that emit lightning in PerformDamage; Simple and SuperLong
    /// are excluded.
    /// </summary>
    public bool IsExplosionType()
    {
        return 
        (
        _superType == FigureType.LongHorizontal ||
        _superType == FigureType.LongVertical || 
        _superType == FigureType.Cross ||
        _superType == FigureType.SixStarHorizontal ||
        _superType == FigureType.SixStarVertical ||
        _superType == FigureType.EigthStar 
        );
    }

    /// <summary>
    /// Only oil and conch block near damage; sand and grinch objects block through IsInConch.
    /// </summary>
    public bool IsCanDamageNear()
    {
        return !(IsInOil() || IsInConch());
    }

    /// <summary>
    /// Same blockers as IsCanSelect, plus echinus, minus input lock.
    /// </summary>
    public bool IsSimple()
    {
        return !(IsInAquarium() || 
                 IsInConch() || 
                 IsInOil() || 
                 IsOnEel() ||
                 IsEchinus() ||                 
                 IsOnSeaweed()
            );
    }
}
