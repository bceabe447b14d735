/*
 * Tests the camera's parameter collection against a GigE device opened through
 * DeviceTests.OpenGige. Each test indexes the collection with a typed name to get a parameter of
 * matching kind, then reads its range or entries, writes values and reads them back. Most tests
 * restore the value they found and close the device before the using blocks dispose it.
 */
using System.Linq;
using System.Reflection;
using Xunit;

namespace ThridLibray.Tests
{
    /// <summary>
    /// The camera's features through IParameterCollection, by ParametrizeNameSet and by custom name.
    /// </summary>
    public class ParameterTests
    {
        /// <summary>
        /// Each of the 67 names must reach a feature of its kind: a missing node reads 0 and refuses
        /// every write.
        /// </summary>
        [Fact]
        public void EveryParametrizeNameSetName_ReachesItsFeature()
        {
            // Both public and non-public static properties are collected, so adding or dropping a
            // name changes the count from 67 and fails the test.
            PropertyInfo[] names = typeof(ParametrizeNameSet).GetProperties(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic);
            Assert.Equal(67, names.Length);
            using (IDevice dev = DeviceTests.OpenGige())
            {
                IParameterCollection p = dev.ParameterCollection;
                foreach (PropertyInfo property in names)
                {
                    // The properties are static, so no target object is passed.
                    object name = property.GetValue(null, null);
                    bool reached;
                    if (name is IIntegerName)
                    {
                        // Writing back the value just read checks writability without changing the
                        // camera; numeric kinds must also report a positive maximum, and enums
                        // must offer at least one entry.
                        using (IIntegraParameter n = p[(IIntegerName)name]) reached = n.GetMaximum() > 0 && n.SetValue(n.GetValue());
                    }
                    else if (name is IFloatName)
                    {
                        using (IFloatParameter n = p[(IFloatName)name]) reached = n.GetMaximum() > 0 && n.SetValue(n.GetValue());
                    }
                    else if (name is IBooleanName)
                    {
                        using (IBooleanParameter n = p[(IBooleanName)name]) reached = n.SetValue(n.GetValue());
                    }
                    else if (name is IEnumName)
                    {
                        using (IEnumParameter n = p[(IEnumName)name]) reached = n.GetEnumEntrys().Count > 0 && n.SetValue(n.GetValue());
                    }
                    else if (name is IStringName)
                    {
                        using (IStringParameter n = p[(IStringName)name]) reached = n.SetValue(n.GetValue());
                    }
                    else
                    {
                        // Any name that is not integer, float, boolean, enum or string is cast to
                        // ICommandName, so a name of another kind throws here. A command has no
                        // value to write back, so the test relies on Execute succeeding.
                        using (ICommandParameter n = p[(ICommandName)name]) reached = n.Execute();
                    }
                    // The property name is the failure message and identifies the name that
                    // failed.
                    Assert.True(reached, property.Name);
                }
                Assert.True(dev.Close());
            }
        }

        /// <summary>
        /// A custom name goes to the camera by its own text, so it is the GenICam name that works.
        /// </summary>
        [Fact]
        public void CustomNames_ReachTheFeatureByItsGenICamName()
        {
            using (IDevice dev = DeviceTests.OpenGige())
            {
                IParameterCollection p = dev.ParameterCollection;
                // The test expects ImageOffsetX and the custom "OffsetX" to reach one feature: a
                // value written through one reads back through the other. The text "ImageOffsetX"
                // names no camera feature, so that handle reports a maximum of 0 and refuses
                // writes.
                using (IIntegraParameter standard = p[ParametrizeNameSet.ImageOffsetX])
                using (IIntegraParameter custom = p[new IntegerName("OffsetX")])
                using (IIntegraParameter wrong = p[new IntegerName("ImageOffsetX")])
                {
                    Assert.True(custom.SetValue(16));
                    Assert.Equal(16, standard.GetValue());
                    Assert.True(standard.SetValue(0));
                    Assert.Equal(0, custom.GetValue());
                    Assert.Equal(0, wrong.GetMaximum());
                    Assert.False(wrong.SetValue(16));
                }
                // Each custom name kind is tried once, on a camera feature of that kind.
                using (IEnumParameter mode = p[new EnumName("LineMode")])
                using (IBooleanParameter inverter = p[new BooleanName("LineInverter")])
                using (IFloatParameter period = p[new FloatName("LineDebouncingPeriod")])
                using (IStringParameter address = p[new StringName("GevPersistentIPAddress")])
                using (ICommandParameter start = p[new CommandName("AcquisitionStart")])
                {
                    Assert.Contains("Output", mode.GetEnumEntrys().Select(e => e.Item));
                    Assert.True(inverter.SetValue(inverter.GetValue()));
                    Assert.True(period.GetMaximum() > 0);
                    Assert.NotEqual(string.Empty, address.GetValue());
                    Assert.True(start.Execute());
                }
                Assert.True(dev.Close());
            }
        }

        [Fact]
        public void IntegerValues_KeepToTheirRangeAndIncrement()
        {
            using (IDevice dev = DeviceTests.OpenGige())
            using (IIntegraParameter width = dev.ParameterCollection[ParametrizeNameSet.ImageWidth])
            {
                long was = width.GetValue(), min = width.GetMinimum(), max = width.GetMaximum(), inc = width.GetIncrement();
                // The increment must be above 1 so that min + 1 falls between allowed steps.
                Assert.True(min > 0 && max > min && inc > 1, min + " " + max + " " + inc);

                Assert.True(width.SetValue(max));
                Assert.Equal(max, width.GetValue());
                // For example, with min 16, max 4096 and increment 8, writes of 4104, 8 and 17 are
                // each refused.
                Assert.False(width.SetValue(max + inc));
                Assert.False(width.SetValue(min - inc));
                Assert.False(width.SetValue(min + 1));
                // Refused writes leave the last accepted value in place.
                Assert.Equal(max, width.GetValue());

                Assert.True(width.SetValue(was));
                Assert.True(dev.Close());
            }
        }

        [Fact]
        public void FloatBooleanAndStringValues_ReadBackWhatIsSet_AndRefuseOutOfRange()
        {
            using (IDevice dev = DeviceTests.OpenGige())
            {
                IParameterCollection p = dev.ParameterCollection;
                using (IFloatParameter exposure = p[ParametrizeNameSet.ExposureTime])
                {
                    double was = exposure.GetValue(), max = exposure.GetMaximum();
                    Assert.True(exposure.GetMinimum() < max);
                    Assert.True(exposure.SetValue(max / 2));
                    // Exact equality is used, so the float must read back exactly as it was
                    // written.
                    Assert.Equal(max / 2, exposure.GetValue());
                    Assert.False(exposure.SetValue(max * 2));
                    Assert.Equal(max / 2, exposure.GetValue());
                    Assert.True(exposure.SetValue(was));
                }
                using (IBooleanParameter reverse = p[ParametrizeNameSet.ImageReverseX])
                {
                    // Both states are written and read back. The flag ends false, whatever it was
                    // before.
                    Assert.True(reverse.SetValue(true));
                    Assert.True(reverse.GetValue());
                    Assert.True(reverse.SetValue(false));
                    Assert.False(reverse.GetValue());
                }
                using (IStringParameter user = p[ParametrizeNameSet.DeviceUserID])
                {
                    string was = user.GetValue();
                    Assert.True(user.SetValue("door 2"));
                    Assert.Equal("door 2", user.GetValue());
                    Assert.True(user.SetValue(was));
                }
                Assert.True(dev.Close());
            }
        }

        [Fact]
        public void EnumValues_AreAmongTheirEntries()
        {
            using (IDevice dev = DeviceTests.OpenGige())
            using (IEnumParameter format = dev.ParameterCollection[ParametrizeNameSet.ImagePixelFormat])
            {
                string was = format.GetValue();
                string[] entries = format.GetEnumEntrys().Select(e => e.Item).ToArray();
                Assert.Contains(was, entries);
                // Except leaves the formats among these four that the camera does not offer, so an
                // empty result means it offers all four.
                Assert.Empty(new[] { "Mono8", "BayerRG8", "RGB8", "BGR8" }.Except(entries));

                Assert.True(format.SetValue("BGR8"));
                Assert.Equal("BGR8", format.GetValue());
                // "Mono16" is expected to be outside the entries, so the write fails and "BGR8"
                // stays.
                Assert.False(format.SetValue("Mono16"));
                Assert.Equal("BGR8", format.GetValue());

                Assert.True(format.SetValue(was));
                Assert.True(dev.Close());
            }
        }
    }
}
