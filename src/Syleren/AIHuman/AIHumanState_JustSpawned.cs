using UnityEngine;

namespace Syleren.AIHuman
{
    /// <summary>
    /// Fresh spawn state: the soldier stays hidden until the hivemind hands it a firepoint to run
    /// to.
    /// </summary>
    class AIHumanState_JustSpawned : AIHumanState_Base
    {
        public AIHumanState_JustSpawned()
        {
        }

        public override void Enter()
        { 
            // Врага, пока он не достиг точки, не показываем
            Beh.Model.Visible = false;

            // Иначе мы можем прибиндить его к несуществующей руке 
            Beh.Weapon.Rebind();
            Beh.Weapon.Visible = false;

            if (Beh.Armor != null)
            {
                Beh.Armor.Visible = false;
            }
        }

        public override void Tick()
        {
            // мы ждём, пока определится та точка, куда мы перейдём дальше и рывком подбежим к ней

            EAdvanceType advanceType;

            AIHumanFirePoint_Base fp = Beh.Hivemind.RetrieveAdvanceFirepoint(Beh, out advanceType, poorProtectionPriority: false);

            if (fp != null)
            {
                // то свобода выбора - куда можно бежать - нам подходит - добегаем до этой точки
                Beh.StateMachine.ChangeState(new AIHumanState_AdvanceToFP(fp, advanceType));
            }
            else
            {
                // если точка для перебежки не нашлась
                // и нет текущей точки

                if (Beh.CurrentFP == null && Beh.ParentSpawner != null)
                {
                    // A spawner with no reachable firepoints would keep this soldier hidden
                    // forever, so it is removed with a default hit.
                    if (Beh.ParentSpawner.ReachableFirepoints == null 
                        || Beh.ParentSpawner.ReachableFirepoints.Count == 0)
                    {
                        // точки нету: могут быть ошибки в расставлении точек
                        // либо в разделяемости зоны действия на уровне
                        // временно убиваем данного врага в порядке "самосохранения"
                        SafeguardKill();
                    }
                }
            }

            Beh.UpdateSpeechTiming();
        }

        public override void OnSurrenderRequest()
        {
            // ничего не делаем, т.к. эти враги на самом деле "ещё не родились" и сдаваться не могут
        }

        public void SafeguardKill()
        {
            HitDescriptor hd = new HitDescriptor();
            Die(hd, false, AIHuman_DeathPoseType.PoseStanding);
        }

        public override void Exit()
        {
            if (Beh.IsSpy)
            {
                HUD_Controller.SetSpyTransform(Utils.FindTransform(Beh.transform, Beh.Model.HeadBoneName));
            }
            else if (Beh.IsBoss)
            {
                HUD_Controller.SetBossTransform(Beh);
            }

            // The model is assembled and ragdoll turned off before showing it, so it does not
            // appear in a broken or ragdolled pose.
            Beh.Model.Assembly();

            // Показываем root-модель
            Beh.Model.Visible = true;

            Beh.Model.SwitchRagdoll(false);

            Beh.Weapon.Visible = true;

            if (Beh.Armor != null)
            {
                Beh.Armor.Visible = true;
            }
        }
    }
}
