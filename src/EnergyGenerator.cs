/*
 * Produces energy from the owning object's body mass on a timer. Callers can poll ReadyToGenerate,
 * which compares Time.time with the last generation; Generate restarts that timer and returns the
 * amount produced.
 */
using UnityEngine;

public class EnergyGenerator : PhysicComponent
{
    public float energyProductionPerMass = 0.1f;
    [SerializeField]
    public float _energyProductionFactor = 1f;

    public float energyProductionFrequency = 2f;
    public float energyMinProduction = 2;
    public bool generate = true;

    float _lastGenerationTime;


    public float LastGeneratedEnergy
    {
        get;
        protected set;
    }


    public float GetEnergyProductionFactor()
    {
        return _energyProductionFactor;
    }
    public void SetEnergyProductionFactor(float factor)
    {
        _energyProductionFactor = factor;
    }


    public void UpdateGenerationTime()
    {
        _lastGenerationTime = Time.time;
    }

    public bool ReadyToGenerate
    {
        get
        {
            // True once energyProductionFrequency has passed since the last generation.
            return Time.time >= _lastGenerationTime + energyProductionFrequency;
        }
    }

    public int Generate(int energyFromOrbitObjects)
    {

        // When generation is off, this returns 0 without restarting the timer.
        if (!generate)
        {
            return 0;
        }

        UpdateGenerationTime();

        // Adds the mass term to the orbit energy, scales by the factor, raises the result to
        // energyMinProduction and truncates it. Mass 50 at 0.1 with 3 from orbits gives 8; mass 10
        // alone gives 1, which is raised to 2.
        float energyProd = ( Obj.Body.Mass * energyProductionPerMass + energyFromOrbitObjects)* _energyProductionFactor;


        if (energyProd < energyMinProduction)
            energyProd = energyMinProduction;

        LastGeneratedEnergy = energyProd;
        return (int)LastGeneratedEnergy;
    }

}
