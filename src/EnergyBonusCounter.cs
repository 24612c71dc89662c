/*
 * Runs a timed energy-rate bonus. StartCounter resets the rate to 1 and starts a coroutine that
 * raises OnStartCount, ramps the rate up to _energyRateMax, holds it for _energyMaxRateLifeTime,
 * then stops and raises OnEndCount. StopCounter clears IsCounting and resets the values; the
 * coroutine then leaves its loops when it next resumes, and OnEndCount still fires.
 */
using System.Collections;

using UnityEngine;

public class EnergyBonusCounter : ComponentBase
{
    public bool IsCounting
    {
        get;
        private set;
    }

    float _currentLifeTime;

    [SerializeField]
    float _energyRateMax=3;
    [SerializeField]
    float _energyRateUpPerSecond=1;
    [SerializeField]
    float _energyMaxRateLifeTime=1.2f;

    float _currentEnergyRate=1;
    Coroutine _countTimer;


    public float GetEnergyRateMax()
    {
        return _energyRateMax;
    }

    public float GetEnergyRateUpPerSecond()
    {
        return _energyRateUpPerSecond;
    }
    public float GetEnergyMaxRateLifeTime()
    {
        return _energyMaxRateLifeTime;
    }
    public float GetCurrentEnergyRate()
    {
        return _currentEnergyRate;
    }
    public float GetCurrentLifeTime()
    {
        return _currentLifeTime;
    }


    public static event System.Action<EnergyBonusCounter> OnStartCount;
    public static event System.Action<EnergyBonusCounter> OnEndCount;

    protected override void Awake()
    {
        base.Awake();
        IsCounting = false;
        _currentLifeTime = 0;
    }

    protected override void OnDestroy()
    {
        base.OnDestroy();
        StopCounter();
    }

    public void StartCounter()
    {
        // A repeated start while counting is ignored and does not restart the ramp.
        if (IsCounting)
            return;

        _currentEnergyRate = 1;
        _currentLifeTime = 0;
        IsCounting = true;
        // A count stopped in this frame has not yet seen the flag; it ends here, not beside the new one.
        if (_countTimer != null) StopCoroutine(_countTimer);
        _countTimer = StartCoroutine(CountTimer());


    }

    public void StopCounter()
    {
        if (!IsCounting)
            return;
        IsCounting = false;
        _currentEnergyRate = 1;
        _currentLifeTime = 0;
    }


    IEnumerator CountTimer()
    {


        if (OnStartCount != null)
            OnStartCount(this);

        // Both loops advance by game time, Time.deltaTime scaled by PhysicsController.TimeFactor.
        // With a max of 3, 1 per second and a factor of 1, the ramp from 1 takes 2 seconds and the
        // hold takes another 1.2.
        while (IsCounting && _currentEnergyRate < _energyRateMax)
        {
            float rateAdd = _energyRateUpPerSecond * Time.deltaTime*PhysicsController.TimeFactor;


            _currentEnergyRate += rateAdd;
            if (_currentEnergyRate > _energyRateMax)
                _currentEnergyRate = _energyRateMax;
            yield return null;
        }


        _currentLifeTime = _energyMaxRateLifeTime;
        while (IsCounting && _currentLifeTime > 0)
        {
            _currentLifeTime -= Time.deltaTime*PhysicsController.TimeFactor;
            yield return null;
        }
        StopCounter();

        if (OnEndCount != null)
            OnEndCount(this);

        yield return null;
    }


}
