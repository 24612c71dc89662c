/*
 * Each frame, while both target and data are set, pulls the live particles of the assigned
 * particle system toward the target. The core radius is a quarter of data.absorber.Body.GetSize().
 * Particles farther than that radius plus one unit drift toward a point beside the target. Those
 * inside it circle the target while slowly closing in. End clears data, which stops the pull, and
 * destroys the object six seconds later.
 */
using UnityEngine;

public class AbsorbtionFX : OverridableMonoBehaviour
{
    [SerializeField] private ParticleSystem fx;
    [SerializeField] private float speed = 5f;
    private ParticleSystem.VelocityOverLifetimeModule velocity;
    public AbsorbtionData data;
    public Transform target;
    private ParticleSystem.Particle[] m_Particles;

    protected override void Awake()
    {
        base.Awake();
        velocity = fx.velocityOverLifetime;
    }

    public override void UpdateMe()
    {
        base.UpdateMe();
        if (target != null && data != null)
        {
            transform.LookAt(target);
            // The direction to the target is flattened to 2D and passed to MathExt.RotateVector2
            // with -90; sidePoint lies along the result, one core radius from the target.
            Vector3 perpendicular = MathExt.RotateVector2((Vector2)(target.position - transform.position).normalized, -90);
            transform.eulerAngles = new Vector3(transform.eulerAngles.x, transform.eulerAngles.y, 0);
            // For example, a body size of 8 gives a radius of 2, so particles within 3 units of
            // the target orbit instead of drifting.
            float coreRadius = data.absorber.Body.GetSize() / 4f;
            Vector3 sidePoint = target.position + perpendicular * coreRadius;
            // The buffer must hold maxParticles before GetParticles, because GetParticles copies
            // only as many particles as the array fits.
            Initialize();
            int numParticlesAlive = fx.GetParticles(m_Particles);

            for (int i = 0; i < numParticlesAlive; i++)
            {
                
                float distance = (m_Particles[i].position - target.position).magnitude;
                
                if (distance < coreRadius + 1f)
                {
                    Vector3 rotation = new Vector3(0,0,90) * Time.deltaTime;
                    m_Particles[i].position = MathExt.RotateAroundPivot(m_Particles[i].position, target.transform.position, rotation);
                    // Divided by 7, the inward pull is slow: with speed 5 at 60 fps each frame
                    // covers about 1.2% of the remaining distance.
                    m_Particles[i].position = Vector3.Lerp(m_Particles[i].position, target.position, Time.deltaTime * speed / 7f);
                }
                else
                    m_Particles[i].position = Vector3.Lerp(m_Particles[i].position, sidePoint, Time.deltaTime * speed);
            }
            // Only the first numParticlesAlive entries are written back; the rest of the buffer is
            // ignored.
            fx.SetParticles(m_Particles, numParticlesAlive);
        }
    }

    public void End()
    {
        data = null;
        Destroy(gameObject, 6);
    }

    private void Initialize()
    {
        if (m_Particles == null || m_Particles.Length < fx.main.maxParticles)
            m_Particles = new ParticleSystem.Particle[fx.main.maxParticles];
    }
}
