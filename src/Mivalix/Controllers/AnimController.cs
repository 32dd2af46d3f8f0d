/*
 * Drives a legacy Animation component for a character. Initialize must run first: it stores the
 * component and assigns layers, weights and speeds to the named clips, and the state methods
 * assume it has run. Animate maps each CharacterState to a crossfade, and AnimateWeapon plays
 * weapon clips on layer 2. Update eases the speed set by SetMoveSpeed into the playback speed of
 * the walk, run and swim clips.
 */
using UnityEngine;

namespace Mivalix.Controllers {
    public class AnimController : MonoBehaviour {
        private Animation anim;
        private float moveSpeed = 0;
        private float targetSpeed = 0;

        public void Initialize(Animation animationComponent) {
            anim = animationComponent;
            // Higher layers win in legacy blending: die on 4 overrides all, reaction on 3 blends
            // at half weight over lower layers, and weapon and control clips on 2 sit above base
            // movement.
            anim["reaction"].layer = 3;
            anim["reaction"].weight = 0.5f;

            anim["holster"].layer = 2;
            anim["holster"].weight = 1f;
            anim["holster"].speed = 1.5f;

            anim["siege_control"].layer = 2;
            anim["siege_control"].weight = 1f;
            anim["siege_control"].speed = 1f;

            anim["draw"].layer = 2;
            anim["draw"].weight = 1f;
            anim["draw"].speed = 1.5f;

            anim["die"].layer = 4;
            anim["die"].weight = 1;

            anim["jump"].speed = 0.7f;
            anim["fall"].speed = 0.4f;

        }

        protected void Update() {
            if (anim != null) {
                // t = deltaTime * 8 is about 0.13 at 60 fps, which SmoothStep turns into roughly
                // 5% of the gap per frame; at moveSpeed 1, walk plays at 2.5 and run at 1.
                moveSpeed = Mathf.SmoothStep(moveSpeed, targetSpeed, Time.deltaTime * 8);
                anim["walk"].speed = moveSpeed * 2.5f;
                anim["run"].speed = moveSpeed * 1f;
                anim["swim"].speed = moveSpeed;
                // Keeps the swim clip moving slowly at rest instead of freezing.
                if (Mathf.Abs(moveSpeed) < 0.1f) {
                    anim["swim"].speed = 0.1f;
                }

                if (anim.IsPlaying("holster") && anim.IsPlaying("swim")) {
                    anim.Stop("holster");
                }
            }
        }

        public void SetMoveSpeed(float speed) {
            this.targetSpeed = speed;
        }

        public void AnimateWeapon(string name, bool isDrawn = false, float speed = 1) {
            if (anim != null) {
                anim[name].layer = 2;
                anim[name].weight = 1;
                anim[name].speed = speed;

                // A drawn weapon clip queues until current clips finish; otherwise it cuts in at
                // once, and both paths stop other clips on layer 2.
                if (isDrawn) {
                    anim.CrossFadeQueued(name, 0.1f, QueueMode.CompleteOthers, PlayMode.StopSameLayer);
                } else {
                    anim.CrossFade(name, 0.1f, PlayMode.StopSameLayer); 
                }
            }
        }

        /// <summary>
        /// Nothing happens before Initialize, or for a state not listed here.
        /// </summary>
        public void Animate(CharacterState newState) {
            if (anim != null) {
                switch (newState) {
                    case CharacterState.Idle:
                        Idle();
                        break;
                    case CharacterState.Walk:
                        Walk();
                        break;
                    case CharacterState.Run:
                        Run();
                        break;
                    case CharacterState.Climb:
                        Climb();
                        break;
                    case CharacterState.Jump:
                        Jump();
                        break;
                    case CharacterState.Fall:
                        Fall();
                        break;
                    case CharacterState.Swim:
                        Swim();
                        break;
                    case CharacterState.Die:
                        Die();
                        break;
                    case CharacterState.Reaction:
                        Reaction();
                        break;
                    case CharacterState.Holster:
                        Holster();
                        break;
                    case CharacterState.Draw:
                        Draw();
                        break;
                    case CharacterState.Spawn:
                        Spawn();
                        break;
                    case CharacterState.ControlDevice:
                        ControlDevice();
                        break;
                }
            }
        }
        /// <summary>
        /// Call these only after Initialize; unlike Animate, they do not check for a missing
        /// component.
        /// </summary>
        public void Idle() {
            anim.CrossFade("idle", 0.5f);
        }

        public void Walk() {
            anim.CrossFade("walk", 0.25f);
        }

        public void Run() {
            anim.CrossFade("run", 0.25f);
        }

        public void Climb() {
            anim.CrossFade("climb", 0.25f);
        }

        public void Jump() {
            anim.CrossFade("jump", 0.15f);
        }

        public void Fall() {
            anim.CrossFade("fall", 0.25f);
        }

        /// <summary>
        /// Queued, so death starts after current clips end; on layer 4 it then overrides everything
        /// below.
        /// </summary>
        public void Die() {
            anim.CrossFadeQueued("die", 0.25f);
        }

        public void Reaction() {
            anim.CrossFade("reaction", 0.05f);
        }

        public void Swim() {
            // Stopping every clip first also ends the weapon and reaction layers before swim fades
            // in.
            anim.Stop();
            anim.CrossFade("swim", 0.5f);
        }

        public void Holster() {
            anim.CrossFade("holster", 0.15f);
        }

        public void Draw() {
            anim.CrossFade("draw", 0.25f);
        }

        public void ControlDevice() {
            // Both crossfades stay active because idle and siege_control sit on different layers.
            anim.CrossFade("idle", 0.25f);
            anim.CrossFade("siege_control", 0.25f);
        }

        public void Spawn() {
            // Removes only the die clip, so the layers under it show again.
            anim.Stop("die");
        }
    }
}
