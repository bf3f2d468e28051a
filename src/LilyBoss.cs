/*
 * A boss whose lily mesh switches among three damage states as its lives fall. When damaged, it
 * pulses its scale along an animation curve. The drop animation ends at once and returns the boss
 * to idle.
 */
using UnityEngine;

public class LilyBoss : BaseBoss {

    [SerializeField] protected Transform _lilyTransfrom;
    [SerializeField] private AnimationCurve _scaleCurve;

    [SerializeField] private Mesh[] _stateMeshes;
    [SerializeField] private MeshFilter _meshFilter;

    [SerializeField] private GameObject _emmiter;
    [SerializeField] private ParticleSystem _explode;

    private int _prevState;

    public LilyBoss() : base(0) {
    }

    public LilyBoss(int maxLives) : base(maxLives) {
        
    }

    protected override void DamagedAnimationUpdate() {
        // _damagedTimer runs from 0 to 1 at _damageSpeed per second. Once it reaches 1, the scale
        // is reset and the boss goes back to idle.
        if (_damagedTimer < 1f) {
            _damagedTimer += _damageSpeed * Time.deltaTime;

            _lilyTransfrom.localScale = Vector3.one * _scaleCurve.Evaluate(_damagedTimer);
        } else {
            _lilyTransfrom.localScale = Vector3.one;
            _mode = AnimationMode.Idle;
            _damagedTimer = 0f;
        }
    }

    protected override void DropAnimationUpdate() {
        _mode = AnimationMode.Idle;
    }

    public override void DamageBoss() {
        base.DamageBoss();

        RefreshMeshWithHP();
    }

    protected override void Update()
    {
        base.Update();

        if (Input.GetKeyDown(KeyCode.Space)) {
            DamageBoss();
        }

        if (Input.GetKeyDown(KeyCode.Return)) {
        }
    }

    private void RefreshMeshWithHP() {
        // Example: 5 of 10 lives is 0.5, which gives state 1. Above 0.7 gives state 0, and 0.3 or
        // less gives state 2. The mesh, emitter and explosion change only when the state differs
        // from the previous one.
        float hpPercent = (float)CurLives / (float)MaxLives;

        int state = 0;
        if (hpPercent > 0.7f) {
            state = 0;
        } else if (hpPercent > 0.3f) {
            state = 1;
        } else {
            state = 2;
        }

        if (_prevState != state) {
            _prevState = state;
            _meshFilter.sharedMesh = _stateMeshes[state];
            
            if (state > 0) {
                _emmiter.SetActive(true);
            }

            _explode.Play();
        }
    }
}
