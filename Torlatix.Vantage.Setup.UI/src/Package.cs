using System.Collections.Generic;
using Microsoft.Tools.WindowsInstallerXml.Bootstrapper;

namespace Torlatix.Vantage.Setup.UI
{
    #region ControllerBootstrapperApplication

    /// <summary>
    /// Per package state
    /// </summary>
    internal class Package
    {
        /// <summary>
        /// Package state.
        /// </summary>
        public PackageState PackageState;

        /// <summary>
        /// Gets the request state of the package.
        /// </summary>
        /// <value>Request state of the package.</value>
        public RequestState RequestState { get; private set; }

        /// <summary>
        /// The related operation/relation type (either Downgrade, MinorUpdate, or MajorUpgrade) detailing the type of change to the product requested by the bootstrapper
        /// </summary>
        public RelatedOperation Operation;

        /// <summary>
        /// The features states in bundle
        /// </summary>
        public readonly Dictionary<string, FeatureState> Features =
            new Dictionary<string, FeatureState>();

        /// <summary>
        /// Adds or replaces, so feeding the same feature twice keeps the last state without
        /// throwing.
        /// </summary>
        public void AddFeature(string feature, FeatureState state) {
            if (this.Features.ContainsKey(feature)) {
                this.Features[feature] = state;
            }
            else {
                this.Features.Add(feature, state);
            }
        }

        /// <summary>
        /// Reports the state found on the machine, while SetLocal sets the requested state, so the
        /// two can differ.
        /// </summary>
        public bool IsLocal() {
            return this.PackageState == PackageState.Present;
        }

        public void SetLocal(bool value) {
            this.RequestState = (value ? RequestState.Present : RequestState.Absent);
        }

        /// <summary>
        /// A feature not in the list counts as not local.
        /// </summary>
        public bool IsLocal(string feature) {
            return this.Features.ContainsKey(feature) && this.Features[feature] == FeatureState.Local;
        }

        /// <summary>
        /// Unlike AddFeature's check, the indexer adds a missing feature here as well.
        /// </summary>
        public void SetLocal(string feature, bool value) {
            this.Features[feature] = (value ? FeatureState.Local : FeatureState.Absent);
        }

        /// <summary>
        /// Change packages' RequestState to absent if the features which are not hidden are absent
        /// </summary>
        /// <param name="hiddenFeatures">The hidden features</param>
        public void UpdateRequestState(string[] hiddenFeatures) {
            this.RequestState = RequestState.Absent;

            if (hiddenFeatures != null) {
                foreach (string hiddenFeature in hiddenFeatures) {
                    // Hidden names not listed yet are added as absent.
                    this.Features[hiddenFeature] = FeatureState.Absent;
                }
            }

            foreach (FeatureState state in this.Features.Values) {
                if (state != FeatureState.Absent) {
                    this.RequestState = RequestState.Present;
                    break;
                }
            }
        }
    }

    #endregion
}
