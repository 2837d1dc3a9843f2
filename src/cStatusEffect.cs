/*
 * Holds one status effect (type, duration, strength) and runs the per-turn logic for each effect
 * type on a character. Process takes an effect type and a character, applies that type's damage,
 * healing, board change or chance of losing the turn, and returns whether the turn is skipped.
 * Player characters often act through the shared board (blind, burn, freeze, confuse), while
 * others take damage or a random miss. When an effect shows particles or skips the turn, the
 * manager's effect prefab for that type is spawned on the character and a status message is
 * queued.
 */
using UnityEngine;

[System.Serializable]
public class cStatusEffect
{
        /// <summary>
        /// Enum values double as indexes into the character's mStatusEffects array and the
        /// manager's per-type arrays, so inserting or reordering entries shifts every index;
        /// numStatusEffects stays last as the count.
        /// </summary>
        public enum eType
        {
            blind,
            gravity,
            burn,
            freeze,
            stun,
            sleep,
            root,
            pressure,
            poison,
            bleed,
            constrict,
            confuse,
            infect,
            petrify,
            regen,
            curse,
            rage,
            protection,
            theft,
            countdown,

            numStatusEffects,
        };

        public eType mType;
        public int mDuration;
        /// <summary>
        /// Defaults to 1 so a new effect applies at full strength.
        /// </summary>
        public float mStrength = 1.0f;



        /// <summary>
        /// Runs one turn of the given effect on zDude and returns true when that character loses
        /// its turn.
        /// </summary>
        public static bool Process(eType zType, cDude zDude)
        {
            Debug.Log(zDude.name + " processing " + zType);

            bool skipTurn = false;
            bool showParticles = false;

            switch (zType)
            {
                case eType.blind:
                    {
                        if (zDude.mbPlayer)
                        {
                            // For the player, blindness acts on the board for as long as the
                            // effect lasts, and the stored entry is then set to 1.
                            cBoard.Instance.Influence(cGlyph.eType.blind, zDude.GetStatusDuration(zType));
                            zDude.mStatusEffects[(int)eType.blind] = 1;
                            showParticles = true;
                        }
                        else
                        {
                            // Random.value lies in [0, 1], so the turn is skipped with a
                            // probability of about MissBlind; the same test is used for freeze,
                            // root, constrict and confuse.
                            if (Random.value <= cConstants.MissBlind)
                            {
                                skipTurn = true;
                            }
                        }
                        break;
                    }

                case eType.gravity:
                    {
                        // The multiplier drops by the per-turn amount times the remaining
                        // duration; with a multiplier of 1.0, a per-turn value of 0.1 and 3 turns
                        // left it becomes 0.7.
                        zDude.SetDamageMultiplier(zDude.mDamageMultiplier - cConstants.DamageGravityPerTurn * zDude.GetStatusDuration(eType.gravity));
                        showParticles = true;
                        break;
                    }

                case eType.burn:
                    {
                        if (zDude.mbPlayer)
                        {
                            // The player's burn is spent on the board in one go and its stored
                            // entry is cleared to 0.
                            cBoard.Instance.Burn(zDude.GetStatusDuration(eType.burn));
                            zDude.mStatusEffects[(int)eType.burn] = 0;
                        }
                        else
                        {
                            // Other characters take fire damage scaled by the remaining duration.
                            zDude.Damage(new cDamage(cDamage.eType.fire, cConstants.DamageBurn * zDude.GetStatusDuration(zType)));
                        }
                        showParticles = true;
                        break;
                    }

                case eType.freeze:
                    {
                        if (zDude.mbPlayer)
                        {
                            cBoard.Instance.Freeze();
                        }
                        else
                        {
                            if (Random.value <= cConstants.MissFreeze)
                            {
                                skipTurn = true;
                            }
                            // Particles are set only for non-players here, but a skipped turn
                            // still triggers the effect display below.
                            showParticles = true;
                        }
                        // Freeze always deals its flat pure damage, whichever branch ran.
                        zDude.Damage(new cDamage(cDamage.eType.pure, cConstants.DamageFreeze));
                        break;
                    }

                case eType.stun:
                    {
                        // Stun, sleep and countdown always cost the turn.
                        skipTurn = true;
                        break;
                    }

                case eType.sleep:
                    {
                        skipTurn = true;
                        break;
                    }

                case eType.root:
                    {
                        if (Random.value <= cConstants.MissRoot)
                        {
                            skipTurn = true;
                        }
                        break;
                    }

                case eType.pressure:
                    {
                        // Pressure has no per-turn action here, so it shows nothing.
                        break;
                    }

                case eType.poison:
                    {
                        zDude.Damage(new cDamage(cDamage.eType.pure, cConstants.DamagePoison * zDude.GetStatusDuration(zType)));
                        showParticles = true;
                        break;
                    }

                case eType.bleed:
                    {
                        // Bleed scales with GetBleedCount rather than with the duration.
                        zDude.Damage(new cDamage(cDamage.eType.pure, cConstants.DamageBleed * zDude.GetBleedCount()));
                        showParticles = true;
                        break;
                    }

                case eType.constrict:
                    {
                        if (Random.value <= cConstants.MissConstrict)
                        {
                            skipTurn = true;
                        }
                        zDude.Damage(new cDamage(cDamage.eType.physical, cConstants.DamageConstrict));
                        showParticles = true;
                        break;
                    }

                case eType.confuse:
                    {
                        if (zDude.mbPlayer)
                        {
                            // For the player only the board is confused; the skip chance and magic
                            // damage apply only to other characters.
                            cBoard.Instance.Confuse(2);
                            showParticles = true;
                        }
                        else
                        {
                            if (Random.value <= cConstants.MissConfuse)
                            {
                                skipTurn = true;
                            }
                            zDude.Damage(new cDamage(cDamage.eType.magic, cConstants.DamageConfuse));
                        }
                        break;
                    }

                case eType.infect:
                    {
                        // Damage grows with the number of infected glyphs on the board, and the
                        // stored entry becomes that count plus one; with no infection nothing
                        // happens and no particles show.
                        int infectCount = cBoard.Instance.CountInfection();
                        if (infectCount > 0)
                        {
                            zDude.Damage(new cDamage(cDamage.eType.pure, cConstants.DamageInfect * infectCount));
                            zDude.mStatusEffects[(int)eType.infect] = infectCount + 1;
                            showParticles = true;
                        }
                        break;
                    }

                case eType.petrify:
                    {
                        cGlyph newStone = cBoard.Instance.GetRandomGlyphOfType(cGlyph.eType.stone);
                        if (newStone != null)
                        {
                            // Starts at a random link of the chosen stone and walks forward,
                            // wrapping to 0 at the end, so each link is checked at most once; the
                            // first with mInvalid equal to 0 is petrified.
                            int listIndex = Random.Range(0, newStone.mLinks.Count);
                            for (int i = 0; i < newStone.mLinks.Count; i++)
                            {
                                cGlyph stone = newStone.mLinks[listIndex];
                                if (stone.mInvalid == 0)
                                {
                                    stone.Petrify();
                                    break;
                                }
                                listIndex++;
                                if (listIndex >= newStone.mLinks.Count)
                                {
                                    listIndex = 0;
                                }


                            }

                        }
                        else
                        {
                            // With no stone on the board, a random active glyph is petrified
                            // instead.
                            newStone = cBoard.Instance.GetRandomActiveGlyph();
                            newStone.Petrify();

                        }
                        // Particles show even when no link could be petrified.
                        showParticles = true;
                        break;
                    }

                case eType.regen:
                    {
                        // Heals a share of the missing health by passing negative damage; with 100
                        // max health, 60 current health and a rate of 0.25 it heals 10.
                        float healAmount = ((zDude.mMaxHealth - zDude.mHealth) * cConstants.HealRegen);
                        zDude.Damage(new cDamage(cDamage.eType.pure, -healAmount));
                        showParticles = true;
                        break;
                    }
                case eType.curse:
                    {
                        // Curse, rage and protection do nothing per turn here beyond showing their
                        // effect.
                        showParticles = true;
                        break;
                    }

                case eType.rage:
                    {
                        showParticles = true;
                        break;
                    }

                case eType.protection:
                    {
                        showParticles = true;
                        break;
                    }

                case eType.theft:
                    {
                        showParticles = true;
                        // Each processed turn raises the stored theft entry by one.
                        zDude.mStatusEffects[(int)eType.theft]++;
                        break;
                    }
                case eType.countdown:
                    {
                        skipTurn = true;
                        break;
                    }

            }

            if (showParticles || skipTurn)
            {
                // The prefab is spawned only when one is set for this type, at the character
                // location chosen by that type's spawn-location entry.
                if (cStatusEffectManager.Instance.mStatusEffectObj[(int)zType] != null)
                {
                    Object.Instantiate(cStatusEffectManager.Instance.mStatusEffectObj[(int)zType], zDude.GetLocation(cStatusEffectManager.Instance.mEffectSpawnLocation[(int)zType]).transform.position, Quaternion.identity);
                }
                cMessageManager.Instance.AddStatus(zDude, zType);
            }

            return skipTurn;
        }
}
