/*
 * Each frame, passes the NavMeshAgent's velocity to the Animator and picks a facing from the
 * dominant axis. Horizontal motion sets moving to 2 and flips the sprite when going left; upward
 * motion sets 3 and downward motion sets 1.
 */
using UnityEngine;
using UnityEngine.Serialization;

public class UnitAnimation : MonoBehaviour
{
   Animator animator;
   SpriteRenderer sr;
   UnityEngine.AI.NavMeshAgent agent;
   // Start is called once before the first execution of Update after the MonoBehaviour is created
   void Start()
   {
      animator = GetComponent<Animator>();
      sr = GetComponent<SpriteRenderer>();
      agent = GetComponent<UnityEngine.AI.NavMeshAgent>();
   }

   // Update is called once per frame
   void Update()
   {
      animator.SetFloat("speedX", agent.velocity.x);
      animator.SetFloat("speedY", agent.velocity.y);
      
      // Every branch below overrides this reset when its axis dominates. For example, velocity (1,
      // 0) sets 0 here and then 2 below, so moving stays 0 only when no branch matches, as at zero
      // velocity.
      if (agent.velocity.x == 0 || agent.velocity.y == 0)
        animator.SetInteger("moving", 0);
      
      if (agent.velocity.x < 0 && Mathf.Abs(agent.velocity.x) >= Mathf.Abs(agent.velocity.y))
      {
         sr.flipX = true;
         animator.SetInteger("moving", 2);
      }
      else if (agent.velocity.x > 0 && Mathf.Abs(agent.velocity.x) >= Mathf.Abs(agent.velocity.y))
      {
         sr.flipX = false;
         animator.SetInteger("moving", 2);
      }
      else if (agent.velocity.y > 0 && Mathf.Abs(agent.velocity.y) >= Mathf.Abs(agent.velocity.x))
      {
         animator.SetInteger("moving", 3);
      }
      else if (agent.velocity.y < 0 && Mathf.Abs(agent.velocity.y) >= Mathf.Abs(agent.velocity.x))
      {
         animator.SetInteger("moving", 1);
      }
   }
}
