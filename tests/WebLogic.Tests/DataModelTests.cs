/*
 * Checks PropertyObject through ScreenInstance: conversion when reading, change notices only for
 * real changes, typed lookup and missing names. It also checks Substitution with and without
 * case-sensitive matching.
 */
using System.Collections.Generic;
using Scada.WebEngine.Data;
using Scada.WebEngine.Data.InstanceModel;
using Xunit;

namespace Scada.WebEngine.WebLogic.Tests
{
    public class DataModelTests
    {
        /// <summary>
        /// Records the name from each change notice so the test can count them.
        /// </summary>
        private class ChangeRecorder : IPropertyObjectChangedHandler
        {
            internal readonly List<string> Changes = new List<string>();

            public void OnElementPropertyChanged(PropertyObject propertyObject, string propertyName)
            {
                Changes.Add(propertyName);
            }
        }

        [Fact]
        public void PropertyObject_ConvertsValuesAndReportsOnlyChanges()
        {
            var recorder = new ChangeRecorder();
            var screen = new ScreenInstance(recorder);
            screen.SetPropertyValue("Width", 10);
            // Setting the same value again raises no notice, so Changes holds one entry.
            screen.SetPropertyValue("Width", 10);
            // The int 10 is read back as the double 10.
            Assert.Equal(10d, screen.Width);
            Assert.Equal(new[] { "Width" }, recorder.Changes);
            Assert.False(screen.TryGetPropertyWithType("Width", out double _));
            Assert.True(screen.TryGetPropertyWithType("Height", out double _));
            // The form without a fallback throws for a name that is not held.
            Assert.Throws<KeyNotFoundException>(() => screen.GetProperty<int>("Depth"));
        }

        [Fact]
        public void Substitution_ReplacesEveryOccurrence_WithCaseAsAsked()
        {
            // Constructed with false, matching ignores case and replaces both "tank" and "TANK";
            // with true only the exact "Tank" is replaced.
            Assert.Equal("Boiler.Level+Boiler.Temp", new Substitution(false).Substitute("tank.Level+TANK.Temp", "Tank", "Boiler"));
            Assert.Equal("tank.Level+Boiler.Temp", new Substitution(true).Substitute("tank.Level+Tank.Temp", "Tank", "Boiler"));
        }
    }
}
