/*
 * Moves a projectile in a straight line toward the point it was aimed at, and deletes it after a
 * set time or on its first valid hit. Against an "enemy" target it deals damage, shows health
 * particles and pushes the target. Against a "player" target, a raised shield takes durability
 * from inventory slot 23 and pushes the attacker back, instead of the player being hurt.
 */
using UnityEngine;

public class AttackScript : MonoBehaviour
{
	public GameObject source;
	public int damage;
	public float movementSpeed;
	public float lifeTime;
	public float knockback;
	public Vector3 targetPos;
	public string targetTag;
	bool isUsed = false;
	Vector3 direction;

	void Start()
	{	
        var angle = Mathf.Atan2(targetPos.y - transform.position.y, targetPos.x - transform.position.x);
        var angleDegrees = Mathf.Rad2Deg * angle;
        transform.rotation = Quaternion.Euler(0f, 0f, angleDegrees);
        // Atan2 gives the heading with 0 along +x, and the -90 turn makes the local up axis face
        // the target; for a target straight to the right the angle is 0, the rotation ends at -90
        // and up points along +x.
        transform.Rotate(0f, 0f, -90f);

		direction = transform.up;
		// The travel direction is already captured, so this extra 45 degree turn changes only how
		// the object is oriented, not where it moves.
		transform.Rotate(0f, 0f, 45f);

		Invoke("Destroy", lifeTime);
	}

	void Destroy()
	{
		Object.Destroy(transform.gameObject);

	}

	void Update()
	{
		transform.position += direction * Time.deltaTime * movementSpeed;
	}

	void OnTriggerEnter2D(Collider2D collision)
	{	
		if(!isUsed && collision.tag == targetTag && targetTag == "enemy")
		{
			// Set first so that a second collider touched in the same frame cannot be hit again
			// before the deferred destroy removes the object.
			isUsed = true;
			collision.GetComponent<EntityScript>().AddHealthPoints(-damage);

			  ParticleSystem.EmitParams emitParams = new ParticleSystem.EmitParams();
			emitParams.position = collision.transform.position;
			// One particle per point of damage; Abs keeps the count positive when damage is
			// negative.
			for(int i = 0; i < Mathf.Abs(damage); i++)
			{
				emitParams.velocity = new Vector3(Random.Range(-1.0f, 1.0f), Random.Range(-1.0f, 1.0f), 0.0f);
				GameObject.Find("Health Particle System").GetComponent<ParticleSystem>().Emit(emitParams, 1);
			}

			var streangth = 500f; //magic number that makes the players weapons seem weak but theyre actually okay
			collision.GetComponent<Rigidbody2D>().AddForce(direction * knockback * streangth);

			Destroy();
		}

		if(!isUsed && collision.tag == targetTag && targetTag == "player")
		{
			isUsed = true;

			var streangth = 500f; //magic number that makes the players weapons seem weak but theyre actually okay
			var playerCombatSystem = collision.GetComponent<CombatSystem>();

			if(playerCombatSystem.isShieldUp)
			{
				var playerInventorySystem = collision.GetComponent<InventorySystem>();
				var inv = playerInventorySystem.inventory;

				inv.Container[23].durability--;
				if(inv.Container[23].durability <= 0)
				{
					inv.Container[23].item = null;
					inv.Container[23].amount = 0;
					inv.Container[23].durability = 0;
				}

				playerInventorySystem.UpdateHotbar();
				GameEvents.current.UpdateToolTips();

				// The attacker, not the player, is pushed along the reverse path at twice the
				// normal force; with knockback 2 the force is 2 x 2 x 500 = 2000.
				source.GetComponent<Rigidbody2D>().AddForce(-direction * knockback*2*streangth);
			}
			else
			{
				playerCombatSystem.AddHealthPoints(-damage);
				collision.GetComponent<Rigidbody2D>().AddForce(direction * knockback * streangth);
			}

			Destroy();
		}
		
	}
}
