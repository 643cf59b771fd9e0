using UnityEngine;

namespace Syleren.AIHuman
{
    class AIHumanState_Park : AIHumanState_Base
    {
        public AIHumanState_Park()
        {
        }

        public override void Enter()
        {
            // spawn away
            Beh.transform.position = (1000 * Vector3.up) + (0.5f * (GetHashCode() % 100) * Vector3.right);

            // Врага, пока он не достиг точки, не показываем
            Beh.Model.Visible = false;

            // Иначе мы можем прибиндить его к несуществующей руке 
            if (Beh.Weapon != null)
            {
                Beh.Weapon.Rebind();
                Beh.Weapon.Visible = false;
            }

            if (Beh.Armor != null)
            {
                Beh.Armor.Rebind();
                Beh.Armor.Visible = false;
            }
        }

        /// <summary>
        /// Parked soldiers ignore all hits.
        /// </summary>
        public override void OnHit(HitDescriptor hitDescr)
        {
        }

        public override void OnSurrenderRequest()
        {
            // ничего не делаем, т.к. эти враги на самом деле "ещё не родились" и сдаваться не могут
        }

        public override void Exit()
        {
            // Показываем root-модель
            Beh.Model.Visible = true;

            Beh.Model.SwitchRagdoll(false);

            if (Beh.Weapon != null)
            {
                Beh.Weapon.Visible = true;
            }

            if (Beh.Armor != null)
            {
                Beh.Armor.Visible = true;
            }
        }
    }
}
