/*
 * Decides which wizard page follows the current one when that page exits. A table maps each pair
 * of page type and exit kind to an ordered list of candidate target pages, and each candidate has
 * an optional condition over the model. Process returns the first candidate whose condition is
 * absent or true. The constructor fills the table once, and the conditions capture the model, so
 * they read its state at the moment of the transition rather than at construction. A null target
 * type is a valid result, and a null current page stands for the start of the wizard.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Torlatix.Vantage.Setup.UI.Utility;
using Microsoft.Tools.WindowsInstallerXml.Bootstrapper;

namespace Torlatix.Vantage.Setup.UI
{
    public class UiStateProcessor
    {
        /// <summary>
        /// Exit kinds a page can report. Modify, Uninstall and Repair have no registrations here,
        /// so asking for any of them makes Process throw.
        /// </summary>
        public enum PageExit
        {
            Next,
            Cancel,
            Back,
            NextAuto,
            Modify,
            Uninstall,
            Repair
        }

        /// <summary>
        /// Registers a whole candidate list at once. The table rejects a second list for the same
        /// page and exit with ArgumentException.
        /// </summary>
        private void AddTransition(Type current, PageExit exit, IEnumerable<Tuple<Type, Func<bool>>> conditions)
        {
            Transitions.Add(new State(current, exit), conditions);
        }

        /// <summary>
        /// Appends one unconditional candidate to the key's list. The (Type)null casts at the call
        /// sites select this overload to register a bare null target.
        /// </summary>
        private void AddTransition(Type current, PageExit exit, Type target)
        {
            Transitions.Add(new State(current, exit), new Tuple<Type, Func<bool>>(target, null));
        }

        public UiStateProcessor(Model model) {
            InitializeTransitions(model);
        }

        public Type Process(object page, UiStateProcessor.PageExit exit)
        {
            // A null page maps to a null current type, and only the initNullPage entry handles
            // that type, yielding FirstPage.
            var current = page?.GetType();
            var transitionKey = new State(current, exit);

            List<Tuple<Type, Func<bool>>> candidates;
            // An unregistered pair of page and exit throws rather than returning null, because a
            // null return already means a registered null target.
            if (!Transitions.TryGetValue(transitionKey, out candidates))
            {
                throw new Exception("Invalid page transition: " + current + " -> " + exit.ToString());
            }

            // Candidates are tried in registration order, so specific conditions must come before
            // the unconditional fallback. For example, when DetectPage exits with errors present,
            // ErrorPage wins even if later conditions also hold.
            foreach (var candidate in candidates)
            {
                if (candidate.Item2 == null || candidate.Item2())
                {
                    this.Log(LogLevel.Verbose, "Page transition: " + current + " -> " + exit.ToString()+" = "+candidate.Item1);
                    return candidate.Item1;
                }
            }

            // Reached only when every candidate has a condition and all of them are false.
            throw new Exception("Invalid page transition: " + current + " -> " + exit.ToString() + " "+candidates);
        }

        /// <summary>
        /// Builds a page's automatic-advance list from its Next list, which must already be
        /// registered or this throws. The copy is taken now, so later additions to Next are not
        /// seen. In front of the copy goes a candidate that returns the page itself while
        /// model.AutoGoNext is false. For example, with AutoGoNext false, DetectPage's NextAuto
        /// stays on DetectPage; with it true, the Next rules decide.
        /// </summary>
        private void AddAutoTransitions(Model model, Type current, UiStateProcessor.PageExit next, UiStateProcessor.PageExit nextAuto = UiStateProcessor.PageExit.NextAuto)
        {
            List<Tuple<Type, Func<bool>>> transitions;
            if (!Transitions.TryGetValue(new State(current, next), out transitions))
            {
                throw new Exception("Page transition not initialized: " + current + " -> " + next.ToString());
            }
            var auto = transitions.ToList();
            auto.Insert(0, new Tuple<Type,Func<bool>>(current, ()=>!model.AutoGoNext));
            AddTransition(current, nextAuto, auto);
        }

        /// <summary>
        /// Every registration goes into this instance's Transitions table, and its conditions
        /// capture the model passed to this instance.
        /// </summary>
        private void InitializeTransitions(Model model)
        {
            // Each init method reads only its own page's entries, so the order of these calls does
            // not change the table. A page and exit pair can receive a candidate list only once.
            initDetectPage(model);
            initApplicationNotFoundPage(model);
            initProcessCheckerPage(model);
            initPlanPage(model);
            initApplyPage(model);
            initNullPage();
            initFirstPage(model);
            initUpdatePage();
            initEulaPage(model);
            initOutOfSpacePage(model);
            initRepairOrUninstallPage();
            initUninstallPage();
            initReadyToInstallPage(model);
            initErrorPage(model);
            initSuccessPage();
            initDestinationFolderPage(model);
            initInstallDirNotEmptyPage(model);
        }

        private void initSuccessPage()
        {
            AddTransition(
                typeof(SuccessPage),
                PageExit.Next,
                (Type)null);
        }

        private void initErrorPage(Model model)
        {
            // ErrorPage registers only NextAuto and Cancel. NextAuto keeps ErrorPage shown unless
            // model.IsSilentMode is set, in which case the unconditional second candidate yields
            // null.
            AddTransition(
                typeof(ErrorPage),
                PageExit.NextAuto,
                new[]
                {
                    new Tuple<Type, Func<bool>>(
                        typeof(ErrorPage),
                        () => !model.IsSilentMode),
                    new Tuple<Type, Func<bool>>(
                        null,
                        null)
                });

            AddTransition(
                typeof(ErrorPage),
                PageExit.Cancel,
                (Type)null);
        }

        private void initApplyPage(Model model)
        {
            // After apply, errors lead to ErrorPage and a run without full UI yields null. Only a
            // full UI run with no errors reaches SuccessPage.
            AddTransition(
                typeof(ApplyPage),
                 PageExit.Next,
                new[]
                {
                    new Tuple<Type, Func<bool>>(
                        typeof(ErrorPage),
                        () =>model.HasErrors),
                    new Tuple<Type, Func<bool>>(
                        (Type)null,
                        () => !model.IsFullUIMode),
                    new Tuple<Type, Func<bool>>(
                        typeof(SuccessPage),
                        null)
                });
            // With this, ApplyPage moves on by itself only while model.AutoGoNext is set.
            AddAutoTransitions(model, typeof(ApplyPage), PageExit.Next, PageExit.NextAuto);
            AddTransition(
                typeof(ApplyPage),
                UiStateProcessor.PageExit.Cancel,
                (Type)null);
        }

        private void initApplicationNotFoundPage(Model model)
        {
            // Uses the same order as the tail of DetectPage's list but without the uninstall and
            // repair branches, so EulaPage is the fallback. No NextAuto is registered for this
            // page.
            AddTransition(
                typeof(ApplicationNotFoundPage),
                PageExit.Next,
                new[]
                {
                    new Tuple<Type, Func<bool>>(
                        typeof(ProcessCheckerPage),
                        ()=>model.IsNeedProcessChecking),
                    new Tuple<Type, Func<bool>>(
                        typeof(PlanPage),
                        () => !model.IsFullUIMode),
                    new Tuple<Type, Func<bool>>(
                        typeof(UpdatePage),
                        () => model.InstallAction == LaunchAction.Install && model.IsUpgradeRequired),
                    new Tuple<Type, Func<bool>>(
                        typeof(EulaPage),
                        null)
                });
            AddTransition(
                typeof(ApplicationNotFoundPage),
                PageExit.Cancel,
                (Type)null);
        }

        private void initRepairOrUninstallPage()
        {
            // The choice page and the uninstall page below both lead straight to PlanPage.
            AddTransition(
                typeof(RepairOrUninstallPage),
                PageExit.Next,
                typeof(PlanPage));
            AddTransition(
                typeof(RepairOrUninstallPage),
                PageExit.Cancel,
                (Type)null);
        }

        private void initUninstallPage()
        {
            AddTransition(
                typeof(UninstallPage),
                PageExit.Next,
                typeof(PlanPage));
            AddTransition(
                typeof(UninstallPage),
                PageExit.Cancel,
                (Type)null);
        }

        private void initUpdatePage()
        {
            // Next from UpdatePage always leads to EulaPage.
            AddTransition(
                typeof(UpdatePage),
                 PageExit.Next,
                 typeof(EulaPage));
            AddTransition(
                typeof(UpdatePage),
                PageExit.Cancel,
                (Type)null);
        }

        private void initOutOfSpacePage(Model model)
        {
            // OutOfSpacePage registers only Back, which goes to ErrorPage, so Next or Cancel from
            // it throws.
            AddTransition(
                typeof(OutOfSpacePage),
                PageExit.Back,
                new[]
                {
                    new Tuple<Type, Func<bool>>(
                        typeof(ErrorPage),
                        null)
                });

        }

        private void initPlanPage(Model model)
        {
            // Errors are checked before disk space, so a plan that has both shows ErrorPage. When
            // neither holds, ApplyPage follows.
            AddTransition(
                typeof(PlanPage),
                PageExit.Next,
                new[]
                {
                    new Tuple<Type, Func<bool>>(
                        typeof(ErrorPage),
                        () => model.HasErrors),
                    new Tuple<Type, Func<bool>>(
                        typeof(OutOfSpacePage),
                        () => model.IsOutOfDiskSpace),
                    new Tuple<Type, Func<bool>>(
                        typeof(ErrorPage),
                        () => model.HasErrors),
                    new Tuple<Type, Func<bool>>(
                        typeof(ApplyPage),
                        null)
                });
            AddAutoTransitions(model, typeof(PlanPage), PageExit.Next, PageExit.NextAuto);
            AddTransition(
                typeof(PlanPage),
                PageExit.Cancel,
                (Type)null);
        }

        private void initReadyToInstallPage(Model model)
        {

            AddTransition(
                typeof(ReadyToInstallPage),
                PageExit.Back,
                new[]
                {
                    new Tuple<Type, Func<bool>>(
                        typeof(DestinationFolderPage),
                        null)
                });
            // Next goes to PlanPage unless errors are present.
            AddTransition(
                typeof(ReadyToInstallPage),
                PageExit.Next,
                new[]
                {
                    new Tuple<Type, Func<bool>>(
                        typeof(ErrorPage),
                        () => model.HasErrors),
                    new Tuple<Type, Func<bool>>(
                        typeof(PlanPage),
                        null)
                });
            AddTransition(
                typeof(ReadyToInstallPage),
                UiStateProcessor.PageExit.Cancel,
                (Type)null);
        }

        private void initDestinationFolderPage(Model model)
        {

            AddTransition(
                typeof(DestinationFolderPage),
                PageExit.Back,
                new[]
                {
                    new Tuple<Type, Func<bool>>(
                        typeof(EulaPage),
                        null)
                });
            // Errors take precedence over a non-empty install directory, which diverts to
            // InstallDirNotEmptyPage. Otherwise the wizard continues to ReadyToInstallPage.
            AddTransition(
                typeof(DestinationFolderPage),
                PageExit.Next,
                new[]
                {
                    new Tuple<Type, Func<bool>>(
                        typeof(ErrorPage),
                        () => model.HasErrors),
                    new Tuple<Type, Func<bool>>(
                        typeof(InstallDirNotEmptyPage),
                        () => model.IsInstalldirNotEmpty),
                    new Tuple<Type, Func<bool>>(
                        typeof(ReadyToInstallPage),
                        null)
                });
            AddTransition(
                typeof(DestinationFolderPage),
                UiStateProcessor.PageExit.Cancel,
                (Type)null);
        }

        private void initInstallDirNotEmptyPage(Model model)
        {

            // Back returns to folder selection, while Next continues with the non-empty folder to
            // ReadyToInstallPage.
            AddTransition(
                typeof(InstallDirNotEmptyPage),
                PageExit.Back,
                new[]
                {
                    new Tuple<Type, Func<bool>>(
                        typeof(DestinationFolderPage),
                        null)
                });
            AddTransition(
                typeof(InstallDirNotEmptyPage),
                PageExit.Next,
                new[]
                {
                    new Tuple<Type, Func<bool>>(
                        typeof(ReadyToInstallPage),
                        null)
                });
            AddTransition(
                typeof(InstallDirNotEmptyPage),
                UiStateProcessor.PageExit.Cancel,
                (Type)null);
        }

        private void initDetectPage(Model model)
        {

            // The order decides the outcome. Take an Install with the bundle already installed,
            // full UI, no errors, no process check and no upgrade: the first true condition is the
            // RepairOrUninstallPage one. A fresh install with none of these conditions falls
            // through to EulaPage. Because !IsFullUIMode is tested before the action-specific
            // pages, a run without full UI goes straight to PlanPage for uninstall and repair too.
            AddTransition(
                typeof(DetectPage),
                PageExit.Next,
                new[]
                {
                    new Tuple<Type, Func<bool>>(
                        typeof(ErrorPage),
                        () => model.HasErrors),
                    new Tuple<Type, Func<bool>>(
                        typeof(ApplicationNotFoundPage),
                        () => model.InstallAction == LaunchAction.Install && !model.IsBundleInstalled && model.RequiredApp.IsRequired && !model.RequiredApp.IsInstalled),
                    new Tuple<Type, Func<bool>>(
                        typeof(ProcessCheckerPage),
                        ()=>model.IsNeedProcessChecking),
                    new Tuple<Type, Func<bool>>(
                        typeof(PlanPage),
                        () => !model.IsFullUIMode),
                    new Tuple<Type, Func<bool>>(
                        typeof(UninstallPage),
                        () => model.InstallAction == LaunchAction.Uninstall),
                    new Tuple<Type, Func<bool>>(
                        typeof(UpdatePage),
                        () => model.InstallAction == LaunchAction.Install && model.IsUpgradeRequired),
                    new Tuple<Type, Func<bool>>(
                        typeof(RepairOrUninstallPage),
                        () => model.InstallAction == LaunchAction.Install && model.IsBundleInstalled),
                    new Tuple<Type, Func<bool>>(
                        typeof(EulaPage),
                        null)
                });
            AddAutoTransitions(model, typeof(DetectPage), PageExit.Next, PageExit.NextAuto);
            AddTransition(
                typeof(DetectPage),
                PageExit.Cancel,
                (Type)null);
        }

        private void initProcessCheckerPage(Model model)
        {

            // While errors remain, Next keeps ProcessCheckerPage shown. Otherwise it continues
            // with the same choices DetectPage makes after its own process check.
            AddTransition(
                typeof(ProcessCheckerPage),
                PageExit.Next,
                new[]
                {
                    new Tuple<Type, Func<bool>>(
                        typeof(ProcessCheckerPage),
                        () => model.HasErrors),
                    new Tuple<Type, Func<bool>>(
                        typeof(PlanPage),
                        () => !model.IsFullUIMode),
                    new Tuple<Type, Func<bool>>(
                        typeof(UninstallPage),
                        () => model.InstallAction == LaunchAction.Uninstall),
                    new Tuple<Type, Func<bool>>(
                        typeof(UpdatePage),
                        () => model.InstallAction == LaunchAction.Install && model.IsUpgradeRequired),
                    new Tuple<Type, Func<bool>>(
                        typeof(RepairOrUninstallPage),
                        () => model.InstallAction == LaunchAction.Install &&  model.IsBundleInstalled),
                    new Tuple<Type, Func<bool>>(
                        typeof(EulaPage),
                        null)
                });
            AddAutoTransitions(model, typeof(ProcessCheckerPage), PageExit.Next, PageExit.NextAuto);
            AddTransition(
                typeof(ProcessCheckerPage),
                PageExit.Cancel,
                (Type)null);
        }

        private void initFirstPage(Model model) {

            // FirstPage goes to DetectPage unless errors are already present.
            AddTransition(
                typeof(FirstPage),
                 PageExit.Next,
                new[]
                {
                    new Tuple<Type, Func<bool>>(
                        typeof(ErrorPage),
                        () => model.HasErrors),
                    new Tuple<Type, Func<bool>>(
                        typeof(DetectPage),
                        null)
                });
            AddAutoTransitions(model, typeof(FirstPage), PageExit.Next, PageExit.NextAuto);
            AddTransition(
                typeof(FirstPage),
                PageExit.Cancel,
                (Type)null);
        }

        private void initEulaPage(Model model)
        {

            // Next from EulaPage always leads to DestinationFolderPage, and its NextAuto only adds
            // the AutoGoNext hold in front of that.
            AddTransition(
                typeof(EulaPage),
                PageExit.Next,
                new[]
                {
                    new Tuple<Type, Func<bool>>(
                        typeof(DestinationFolderPage),
                        null)
                });
            AddAutoTransitions(model, typeof(EulaPage), PageExit.Next, PageExit.NextAuto);
            AddTransition(
                typeof(EulaPage),
                PageExit.Cancel,
                (Type)null);
        }

        private void initNullPage()
        {
            // The null key is the entry point: Process(null, Next) returns FirstPage.
            AddTransition(null, UiStateProcessor.PageExit.Next, typeof(FirstPage));
        }

        /// <summary>
        /// Multimap from a key to an ordered candidate list. The single-value Add appends to an
        /// existing list or creates a new one. The sequence Add copies its input and throws
        /// ArgumentException if the key already exists.
        /// </summary>
        class ConditionExitsTable<TKey, TValue>
        {
            private readonly Dictionary<TKey, List<TValue>> _data = new Dictionary<TKey, List<TValue>>();

            public void Add(TKey k, TValue v)
            {
                List<TValue> list;
                if (_data.TryGetValue(k, out list))
                {
                    list.Add(v);
                    return;
                }
                _data.Add(k, new List<TValue>{v});
            }
            public void Add(TKey k, IEnumerable<TValue> v)
            {
                _data.Add(k, v.ToList());
            }

            public bool TryGetValue(TKey k, out List<TValue> value)
            {
                return _data.TryGetValue(k, out value);
            }
        }

        /// <summary>
        /// Table key that pairs a page type, null for the start, with an exit kind. Equality and
        /// hashing work by value, so a freshly built State finds the registered one.
        /// </summary>
        class State
        {
            private readonly Type _state;
            private readonly PageExit _exit;

            private bool Equals(State other)
            {
                return _state == other._state && _exit == other._exit;
            }

            public override bool Equals(object obj)
            {
                if (ReferenceEquals(null, obj)) return false;
                if (ReferenceEquals(this, obj)) return true;
                // Because the exact types are compared, an instance of a subclass never equals a
                // State.
                if (obj.GetType() != GetType()) return false;
                return Equals((State) obj);
            }

            public override int GetHashCode()
            {
                unchecked
                {
                    // A null type contributes 0, so (null, Next) hashes to 0 ^ 0 = 0 and (null,
                    // Cancel) hashes to 1.
                    return ((_state != null ? _state.GetHashCode() : 0) * 397) ^ (int) _exit;
                }
            }

            public static bool operator ==(State left, State right)
            {
                // The static object.Equals handles null operands and then calls the override
                // above.
                return Equals(left, right);
            }

            public static bool operator !=(State left, State right)
            {
                return !Equals(left, right);
            }

            public State(Type state, PageExit exit)
            {
                _state = state;
                _exit = exit;
            }
        };

        /// <summary>
        /// Filled only during construction; Process and AddAutoTransitions read it.
        /// </summary>
        private readonly ConditionExitsTable<State, Tuple<Type, Func<bool>>> Transitions =
            new ConditionExitsTable<State, Tuple<Type, Func<bool>>>();
    }
}
