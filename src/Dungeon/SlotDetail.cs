/*
 * Builds one rich-text string that describes an item, skill, gadget or attack, by appending lines
 * to a single buffer. The constructors write a yellow title paragraph and usually a value line.
 * Callers then add sections through the public Set methods, so the order of calls is the order of
 * lines in the result. Every public overload passes to the private depth-based writers, where each
 * depth level indents two spaces and items sit one level below their section. Text is only ever
 * appended, so one instance describes one thing and is read once through text.
 */
using System.Collections.Generic;

using QuareVia;
using UnityEngine;
using UnityEngine.UI;

namespace Dungeon
{
    //--------------------------------------------------------------------------
    /// <summary>
    /// Builds hierarchical text details for items.
    /// </summary>
    public class SlotDetail
    {
        //----------------------------------------------------------------------
        // Public Fields
        //----------------------------------------------------------------------
        public string text { get { return m_text; } }

        //----------------------------------------------------------------------
        // Member Variables
        //----------------------------------------------------------------------
        private string m_text = string.Empty;

        //----------------------------------------------------------------------
        // Public Methods
        //----------------------------------------------------------------------
        public SlotDetail() { }

        /// <summary>
        /// Only the title is written: a null or empty name leaves the detail empty.
        /// </summary>
        public SlotDetail(string name)
        {
            SetParagraph(name, Color.yellow);
        }

        /// <summary>
        /// Shows the plunder's base cost with group separators in the current culture, so 12500
        /// reads as "Value: 12,500" under a culture that groups with commas. An empty section line
        /// follows as a spacer. A null plunder leaves the detail empty.
        /// </summary>
        public SlotDetail(PlunderData plunder)
        {
            if (plunder != null) {
                SetParagraph(plunder.GetDisplayName(), Color.yellow);
                SetText(0, "Value", string.Format("{0:n0}", plunder.baseCost));
                SetSection(string.Empty);
            }
        }

        /// <summary>
        /// Same layout as the base-cost constructor, but it shows the cost passed in instead of the
        /// plunder's own.
        /// </summary>
        public SlotDetail(PlunderData plunder, int cost)
        {
            if (plunder != null) {
                SetParagraph(plunder.GetDisplayName(), Color.yellow);
                SetText(0, "Value", string.Format("{0:n0}", cost));
                SetSection(string.Empty);
            }
        }

        /// <summary>
        /// Both the name and the cost come from the plunder's boost-aware overloads. The boost
        /// description is appended even when there is no plunder.
        /// </summary>
        public SlotDetail(PlunderData plunder, BoostData boost)
        {
            if (plunder != null) {
                SetParagraph(plunder.GetDisplayName(boost), Color.yellow);
                SetText(0, "Value", string.Format("{0:n0}", plunder.GetBoostCost(boost)));
                SetSection(string.Empty);
            }
            if (boost != null) {
                SetParagraph(boost.description, Color.white);
            }
        }

        /// <summary>
        /// The requirement is labelled "Power Level" once level reaches skillLevel and "Need Level"
        /// otherwise, so level 3 against skillLevel 5 shows "Need Level: 5". The uses line appears
        /// only when baseUses is above zero. The description paragraph is written even without a
        /// plunder.
        /// </summary>
        public SlotDetail(PlunderData plunder,
          int level, int skillLevel, int uses, int baseUses,
          string description)
        {
            if (plunder != null) {
                SetParagraph(plunder.GetDisplayName(), Color.yellow);
                SetSection(0, "Skill");
                if (level >= skillLevel) {
                    SetItem(0, "Power Level", skillLevel.ToString());
                } else {
                    SetItem(0, "Need Level", skillLevel.ToString());
                }
                if (baseUses > 0) {
                    SetRemaining(0, "Uses", uses, baseUses);
                }
                SetSection(string.Empty);
            }
            SetParagraph(description, Color.white);
        }

        public void SetHeal(int percent, int uses, int useCost)
        {
            // The value is the total worth of the remaining uses, so 3 uses at 40 each shows 120.
            // The uses line then reads current of current, such as "3 of 3".
            SetText(0, "Value", string.Format("{0:n0}", uses * useCost));
            SetSection(string.Empty);
            SetSection(0, "Heal");
            SetItem(0, "Percent", percent + "%");
            SetRemaining(0, "Uses", uses, uses);
            SetItem(0, "Max Uses", Potion.USES_MAX.ToString());
        }

        public void SetGadget(GadgetData gadget, int condition)
        {
            if (gadget == null) return;
            // Condition is shown only for gadgets with positive durability, as a percentage such
            // as "Condition: 80%".
            if (gadget.durability > 0) {
                SetText(0, "Condition", condition + "%");
            }
            // Each trait section appears only if its tune list has entries, because SetTraits
            // writes the heading at the first tune.
            SetTraits(0, "Base", gadget.baseTraits);
            if (gadget.boost != null) {
                SetTraits(0, "Boost", gadget.boost.baseTraits);
            }
        }

        public void SetAttack(AssaultData assault, BoostData boost,
          int uses, int baseUses)
        {
            // Nothing is written when there is no use limit and no assault-plus-boost pair to
            // report.
            if (baseUses < 1 && (assault == null || boost == null)) return;
            SetSection(0, "Attack");
            if (baseUses > 0) {
                // An unspent count shows just the limit, such as "Uses: 5". A partly spent one
                // shows "2 of 5".
                if (uses < baseUses) {
                    SetRemaining(0, "Uses", uses, baseUses);
                } else {
                    SetItem(0, "Uses", baseUses.ToString());
                }
            }
            // The boost bonus is listed twice: once as hit chance and once under the assault's
            // attack trait label.
            if (assault != null && boost != null) {
                SetBonus(0, "Chance", boost.bonus);
                TraitInfo attack = TraitInfo.GetInfo(assault.attack);
                SetBonus(0, attack.label, boost.bonus);
            }
        }

        public void SetDamage(AssaultDamage damage, BoostData boost, int traitBase)
        {
            if (damage == null) return;
            // The base range is the damage roll shifted by the trait base and any boost bonus, so
            // 2-5 with traitBase 1 and bonus 1 becomes 4-7.
            int min = damage.damageMin + traitBase;
            int max = damage.damageMax + traitBase;
            if (boost != null) {
                min += boost.bonus;
                max += boost.bonus;
            }
            // When no positive damage remains, only the ongoing effect is described, under an
            // Attack heading, and the damage and critical sections are skipped.
            if (max < 1) {
                SetOngoing(0, "Attack", damage.aspect);
                return;
            }
            // Displayed values are multiplied by the hit point scale, so 4-7 at a scale of 10
            // reads as 40-70, while the comparisons use the unscaled numbers.
            int scale = Master.instance.hitPointScale;
            SetSection(0, "Damage");
            SetRange(0, damage.aspect.label, min * scale, max * scale);
            SetOngoing(1, "Ongoing", damage.aspect);
            SetSection(0, "Critical");
            // MAX makes the critical a fixed hit at the top of the base range. ROLLS and MULTIPLY
            // replace the range with the critical bounds, which drops the trait and bonus shifts.
            // Any other kind keeps the shifted base range.
            switch (damage.critcalCalc) {
            case AssaultDamage.CriticalCalc.MAX:
                min = max;
                break;
            case AssaultDamage.CriticalCalc.ROLLS:
            case AssaultDamage.CriticalCalc.MULTIPLY:
                min = damage.criticalMin;
                max = damage.criticalMax;
                break;
            default:
                break;
            }
            if (boost != null) {
                // The boost's critical extras stack onto this aspect only when the boost names no
                // critical aspect or names this same one.
                if (boost.criticalAspect == null
                  || boost.criticalAspect == damage.aspect) {
                    min += boost.criticalMin;
                    max += boost.criticalMax;
                }
            }
            // Equal bounds show the word max instead of a range, as with MAX at 7-7 when no boost
            // critical extras apply.
            if (min != max) {
                SetRange(0, damage.aspect.label, min * scale, max * scale);
            } else {
                SetItem(0, damage.aspect.label, "max");
            }
            // A boost whose critical aspect differs gets its own scaled range line and ongoing
            // block after the main aspect.
            if (boost != null && boost.criticalAspect != null
              && boost.criticalAspect != damage.aspect) {
                SetRange(0, boost.criticalAspect.label,
                  boost.criticalMin * scale, boost.criticalMax * scale);
                SetOngoing(1, "Ongoing", boost.criticalAspect);
            }
        }

        public void SetSkill(AssaultSkill skill)
        {
            if (skill == null) return;
            // The Attack block is written only if at least one modifier is not neutral: a nonzero
            // tune, a multiplier above one, or an attack aspect.
            if (skill.attackTune != 0 || skill.damageMultiply > 1
              || skill.attackAspect != null) {
                SetSection(0, "Attack");
                if (skill.attackTune != 0) {
                    SetBonus(0, "Chance", skill.attackTune);
                }
                if (skill.damageMultiply > 1) {
                    SetItem(0, "Damage", skill.damageMultiply + "x");
                }
                if (skill.attackAspect != null) {
                    SetOngoing(1, "Ongoing", skill.attackAspect);
                }
            }
            // Defense is always attempted, and SetOngoing writes nothing when the aspect is null
            // or not ongoing.
            SetOngoing(0, "Defense", skill.defenseAspect);
        }

        public void SetOngoing(string section, AspectInfo aspect)
        {
            // The public overloads write at depth 0, so their sections align with those the
            // constructors write.
            SetOngoing(0, section, aspect);
        }

        public void SetResistance(BoostData boost)
        {
            if (boost != null) {
                SetResistance(0, boost.baseResists);
            }
        }

        public void SetTraits(string section, IEnumerable<TraitTune> tunes)
        {
            SetTraits(0, section, tunes);
        }

        public void SetSection(string text)
        {
            SetSection(0, text);
        }

        public void SetRemaining(string label, int current, int max)
        {
            SetRemaining(0, label, current, max);
        }

        public void SetItem(string label, string text)
        {
            // Writes at depth 1, the same indentation the private SetItem gives at depth 0, so a
            // caller's items line up under a SetSection heading.
            SetText(1, label, text);
        }

        public void SetItem(string label)
        {
            SetText(1, label);
        }

        public void SetText(string label, string text)
        {
            SetText(0, label, text);
        }

        public void SetText(string label)
        {
            SetText(0, label);
        }

        public void SetParagraph(string text, Color color)
        {
            // Null or empty text is skipped. Otherwise the colored text is followed by a blank
            // line that separates it from what comes next.
            if (!string.IsNullOrEmpty(text)) {
                m_text += text.ColorText(color) + "\n\n";
            }
        }

        //----------------------------------------------------------------------
        // Private Methods
        //----------------------------------------------------------------------
        private void SetOngoing(
          int depth, string section, AspectInfo aspect)
        {
            // This returns before the heading is written, so an aspect without ongoing data leaves
            // no empty section.
            if (aspect == null || !aspect.isOngoing) return;
            AspectOngoingData ongoing = aspect.ongoingData;
            SetSection(depth, section);
            SetItem(depth, "Turns", ongoing.duration.ToString());
            if (ongoing.damage > 0) {
                // The tick count uses integer division plus one, so duration 5 with interval 2
                // gives 5/2+1 = 3. It is shown as hit points per tick times ticks, such as "20 x
                // 3" for damage 2 at scale 10.
                int damageTurns = ongoing.duration / ongoing.interval + 1;
                int hitPoints = ongoing.damage * Master.instance.hitPointScale;
                SetItem(depth, aspect.label, hitPoints + " x " + damageTurns);
            }
            // The Effect subsection lists each movement or assault restriction as a bare label. It
            // is written only when at least one flag is set.
            if (ongoing.noMove || ongoing.forceMove || ongoing.noAssault) {
                SetSection(depth + 1, "Effect");
                if (ongoing.noMove) {
                    SetItem(depth + 1, "Immobile");
                }
                if (ongoing.forceMove) {
                    SetItem(depth + 1, "Approach");
                }
                if (ongoing.noAssault) {
                    SetItem(depth + 1, "Passive");
                }
            }
            // Traits and resistances nest one level below the aspect's own lines.
            SetTraits(depth + 1, "Traits", ongoing.tunes);
            SetResistance(depth + 1, ongoing.resists);
        }

        private void SetTraits(
          int depth, string section, IEnumerable<TraitTune> tunes)
        {
            // The heading is deferred until the first tune, so an empty sequence writes nothing at
            // all.
            bool sectionAdded = false;
            int scale = Master.instance.hitPointScale;
            foreach (TraitTune tune in tunes) {
                if (sectionAdded == false) {
                    sectionAdded = true;
                    SetSection(depth, section);
                }
                TraitInfo trait = TraitInfo.GetInfo(tune.trait);
                // Only traits flagged as scaled are multiplied by the hit point scale; the rest
                // show their raw tune.
                int value = trait.scaledValue ? tune.tune * scale : tune.tune;
                SetBonus(depth, trait.label, value);
            }
        }

        private void SetResistance(
          int depth, IEnumerable<AspectTune> resists)
        {
            if (resists == null) return;
            int scale = Master.instance.hitPointScale;
            bool sectionAdded = false;
            // Two passes keep every resistance ahead of every weakness. Each kind gets its heading
            // only when an entry qualifies, and zero tunes appear in neither list.
            foreach (AspectTune resist in resists) {
                if (resist.tune > 0) {
                    if (sectionAdded == false) {
                        sectionAdded = true;
                        SetSection(depth, "Resistance");
                    }
                    AspectInfo aspect = AspectInfo.GetInfo(resist.aspect);
                    int value = resist.tune * scale;
                    SetItem(depth, aspect.label, value.ToString());
                }
            }
            // Reset so that the Weakness heading is tracked apart from the Resistance heading.
            sectionAdded = false;
            foreach (AspectTune resist in resists) {
                if (resist.tune < 0) {
                    if (sectionAdded == false) {
                        sectionAdded = true;
                        SetSection(depth, "Weakness");
                    }
                    AspectInfo aspect = AspectInfo.GetInfo(resist.aspect);
                    // Weaknesses are negated to display as positive amounts, so a tune of -2 at
                    // scale 10 shows 20.
                    int value = -(resist.tune * scale);
                    SetItem(depth, aspect.label, value.ToString());
                }
            }
        }

        private void SetSection(int depth, string text)
        {
            // Section text is wrapped in italic tags. An empty string gives an empty italic line,
            // which the constructors use as a spacer.
            m_text += GetDepth(depth) + "<i>" + text + "</i>\n";
        }

        private void SetRange(int depth, string label, int min, int max)
        {
            SetItem(depth, label, min + "-" + max);
        }

        private void SetBonus(int depth, string label, int bonus)
        {
            if (bonus > 0) {
                // Positive bonuses get an explicit plus sign, while zero and negatives use plain
                // ToString: 3 shows "+3", 0 shows "0" and -2 shows "-2".
                SetItem(depth, label, "+" + bonus);
            } else {
                SetItem(depth, label, bonus.ToString());
            }
        }

        private void SetRemaining(
          int depth, string label, int current, int max)
        {
            SetItem(depth, label, current + " of " + max);
        }

        private void SetItem(int depth, string label, string text)
        {
            // Items sit one level below the given depth, so SetItem at depth 0 is indented by two
            // spaces.
            SetText(depth + 1, label, text);
        }

        private void SetItem(int depth, string label)
        {
            SetText(depth + 1, label);
        }

        private void SetText(int depth, string label, string text)
        {
            // The label stays plain and the value goes through ColorText with cyan, one entry per
            // line.
            m_text += GetDepth(depth) + label + ": "
              + text.ColorText(Color.cyan) + "\n";
        }

        private void SetText(int depth, string label)
        {
            m_text += GetDepth(depth) + label + "\n";
        }

        private string GetDepth(int depth)
        {
            // Gives two spaces per level, so depth 2 gives four spaces and depth 0 gives none.
            return new string(' ', depth * 2);
        }
    }
}
