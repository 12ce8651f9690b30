/*
 * Carries the outcome of looking up print targets: a read-only snapshot of the targets, the state
 * of the configuration, and an optional error message.
 */
using System;
using System.Collections.Generic;

namespace Ixvero.RevitPrinter.Contracts
{
    public sealed class PrintTargetDiscoveryResult
    {
        public PrintTargetDiscoveryResult(
            IEnumerable<PrintTarget> targets,
            PrintTargetConfigurationState configurationState,
            string? configurationError = null)
        {
            if (targets == null)
            {
                throw new ArgumentNullException(nameof(targets));
            }

            // The sequence is enumerated once here and copied. Later changes to the source do not
            // show in Targets.
            Targets = new List<PrintTarget>(targets).AsReadOnly();
            ConfigurationState = configurationState;
            ConfigurationError = configurationError;
        }

        public IReadOnlyList<PrintTarget> Targets { get; }
        public PrintTargetConfigurationState ConfigurationState { get; }
        public string? ConfigurationError { get; }
    }
}
