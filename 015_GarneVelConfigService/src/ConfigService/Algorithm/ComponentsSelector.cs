/*
 * Picks one rollout component per component name from a stack of candidates and keeps a record of
 * each decision, so the same draws can be reused on later runs. Select walks the subscriptions
 * and, for each name, calls PickLastValidComponent. That method pops candidates and asks
 * ShouldUse, which uses ShouldPick to decide and stores the result in the per-name dictionary it
 * got from UpdateCandidateManager. After every name is processed, Select calls CacheCandidates
 * once.
 */
using System;
using System.Collections.Generic;
using GarneVel.ConfigService.ConfigService.Entity;
using Evritra.VantageService.ContractHandler.DeviceFilter.Hypothesis.Roll;
using Evritra.VantageService.Utilities;
using Evritra.VantageService.Utilities.LogUtil;
using GenericMessagingAddin.Utilities;

namespace GarneVel.ConfigService.ConfigService.Algorithm
{
    public class ComponentsSelector
    {
        /// <summary>
        /// Holds per-component candidate decisions between Select calls. PickLastValidComponent
        /// reads them, and its dispose action writes them back.
        /// </summary>
        private readonly UpdateCandidateManager _candidateManager;


        public ComponentsSelector(string appId)
        {
            _candidateManager = new UpdateCandidateManager(appId);
        }


        public Dictionary<string, AbRollOutComponent> Select(
            Dictionary<string, Stack<AbRollOutComponent>> newSubscriptions)
        {
            Dictionary<string, AbRollOutComponent> results = new Dictionary<string, AbRollOutComponent>();
            foreach (KeyValuePair<string, Stack<AbRollOutComponent>> pair in newSubscriptions)
            {
                string componentName = pair.Key;
                Stack<AbRollOutComponent> componentStack = pair.Value;
                AbRollOutComponent selectedComponent = PickLastValidComponent(componentName, componentStack);
                results[componentName] = selectedComponent;
            }
            _candidateManager.CacheCandidates();
            return results;
        }

        /// <summary>
        /// Both values are scaled by 1000 and truncated, so fractions down to 0.001 keep their
        /// weight. For example, luckyNum 20 and total 50 compare a draw bounded by 50000 against
        /// 20000.
        /// </summary>
        private static bool AmILucky(float luckyNum, float total)
        {
            using (SecuredRandomGenerator randomGenerator = new SecuredRandomGenerator())
            {
                int luckyInt = (int)(luckyNum * 1000);
                int totalInt = (int)(total * 1000);
                return randomGenerator.Next(totalInt) < luckyInt;
            }
        }

        private AbRollOutComponent   PickLastValidComponent(string componentName,
                                                            Stack<AbRollOutComponent> componentStack)
        {
            // Holds the hash id of each candidate popped in this call, so the dispose action can
            // keep cache entries for those ids only.
            List<string> evaluatedIds = new List<string>();
            Dictionary<string, UpdateCandidate> candidateCache = _candidateManager.GetCandidates(componentName);

            // The dispose action runs whether the loop returns early or the stack runs out. It
            // replaces this name's cache with the evaluated ids only, so entries deeper in the
            // stack than the picked candidate are dropped.
            using (new DisposeAction(() =>
                   {
                       Dictionary<string, UpdateCandidate> latestCandidateCache =
                         new Dictionary<string, UpdateCandidate>();
                       foreach (string evaluatedId in evaluatedIds)
                       {
                           if (candidateCache.TryGetValue(evaluatedId, out UpdateCandidate candidate))
                           {
                               latestCandidateCache[evaluatedId] = candidate;
                           }
                       }

                       _candidateManager.UpdateCandidates(componentName, latestCandidateCache);
                   }))
            {
                // Pops from the top, so the last-pushed component is tried first. The first one
                // ShouldUse accepts wins, and the rest stay on the stack.
                while (componentStack.Count > 0)
                {
                    AbRollOutComponent candidate = componentStack.Pop();
                    // The id hashes filter and version together, so the same version under a
                    // different filter is tracked separately.
                    string componentId = CvHelper.GetStringHash(candidate.Filter, candidate.Version);
                    evaluatedIds.Add(componentId);
                    if (ShouldUse(candidate, candidateCache, componentId))
                    {
                        return candidate;
                    }
                }
            }

            // Fallback
            return new AbRollOutComponent
            {
              Name = componentName,
              Version = "0.0.0.0",
              Percent = 100,
              IsRollback = false,
            }; 
        }

        private bool  ShouldUse(AbRollOutComponent candidate, Dictionary<string, UpdateCandidate> candidateCache,
                                string componentId)
        {
            // An illegal candidate is rejected without touching the cache, though its id is
            // already in evaluatedIds.
            if (IsIllegalComponent(candidate))
            {
                LogUtil.Logger.Warn($"{candidate.Name}: Illegal component or action!!!");
                return false;
            }

            if (!candidateCache.TryGetValue(componentId, out UpdateCandidate evaluatedCandidate))
            {
                // A first-seen candidate draws once with chance newPercent/100. The following
                // ShouldPick call then finds equal percents and simply returns that stored result.
                evaluatedCandidate = new UpdateCandidate
                {
                  Version = candidate.Version,
                  Filter = candidate.Filter,
                  Percent = candidate.Percent,
                  Picked = ShouldPick(null, candidate),
                };
            }

            evaluatedCandidate.Picked = ShouldPick(evaluatedCandidate, candidate);

            // Writes into the dictionary obtained from the manager, which the dispose action later
            // copies out by id.
            candidateCache[componentId] = evaluatedCandidate;

            return evaluatedCandidate.Picked;
        }

        /// <summary>
        /// Only a rise in percent triggers a new draw, and only for a candidate not yet picked,
        /// with chance delta/remain. This keeps the overall chance equal to newPercent. For
        /// example, stored 20% unpicked and new 50% draws with 30/80, and 0.2 + 0.8 × 0.375 = 0.5.
        /// A lowered percent keeps both the old decision and the old stored percent.
        /// </summary>
        private bool ShouldPick(UpdateCandidate evaluatedCandidate, AbRollOutComponent candidate)
        {
            // A missing entry counts as 0%, and a stored null percent counts as 100%.
            float oldPercent = evaluatedCandidate == null ? 0 : evaluatedCandidate.Percent ?? 100;
            float newPercent = candidate.Percent ?? 100;
            if (oldPercent >= newPercent)
            {
                return evaluatedCandidate?.Picked ?? false;
            }

            if (evaluatedCandidate != null)
            {
                // The stored percent is raised before the draw, so a later call with the same
                // percent reuses the outcome instead of drawing again.
                evaluatedCandidate.Percent = candidate.Percent;
                if (evaluatedCandidate.Picked)
                {
                    return true;
                }
            }

            float delta = newPercent - oldPercent;
            float remain = 100 - oldPercent;
            return AmILucky(delta, remain);
        }

        private bool  IsIllegalComponent(AbRollOutComponent component)
        {
            // A rollback must be at 100%. Percents outside 0..100 are illegal. A null percent
            // makes each lifted comparison false, so it passes.
            return component.Percent < 100 && component.IsRollback
                   || component.Percent < 0
                   || component.Percent > 100;
        }

    }
}
