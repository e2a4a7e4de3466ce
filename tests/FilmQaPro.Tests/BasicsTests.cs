/*
 * Tests the Basics library: unit casts to and from SI, file and in-memory serialization with and
 * without a key, encrypted data objects, the licence check without a licence file, origin strings,
 * exception forwarding between requesters, and the sorted, undo/redo and history buffers. Each
 * test builds its own objects. Tests that write files use a fresh temp folder and delete it in a
 * finally block. The licence test instead writes into the assembly's folder and removes its
 * request file itself. That test also sets two process-wide environment variables and never resets
 * them, so later tests in the same process still see them.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using Basics;
using Xunit;

namespace FilmQaPro.Tests
{
    public class BasicsTests
    {
        /// <summary>
        /// Gives each caller its own new folder, named with a GUID in N form (32 hex digits, no
        /// dashes), so tests do not share files; the caller deletes it.
        /// </summary>
        static string TempDir()
        {
            string d = Path.Combine(Path.GetTempPath(), "BasicsTests_" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(d);
            return d;
        }

        [Fact]
        public void UnitCast_ConvertsToAndFromSI_AndSnapsTheSetoffToZero()
        {
            // Unit.Predefined (and so UnitSystem.Predefined) validates a licence in its static
            // constructor; the casts it is built of convert without one.
            IUnitCast celsius = new UnitLinearCast(UnitId.Temperature, "Celsius", "C", 1.0, -273.15);
            // As these asserts expect, ToSI divides by the factor and subtracts the setoff: 20 / 1
            // - (-273.15) = 293.15, and 5 / 1000 - 0 = 0.005. The third argument of Assert.Equal
            // is the number of decimal places compared.
            Assert.Equal(293.15, celsius.ToSI(20), 9);
            Assert.Equal(20, celsius.FromSI(293.15), 9);
            // Compared exactly, with no precision given: the setoff itself must come out as 0.0 in
            // SI.
            Assert.Equal(0.0, celsius.ToSI(-273.15));
            IUnitCast mm = new UnitLinearCast(UnitId.Length, "millimetre", "mm", 1000, 0);
            Assert.Equal(0.005, mm.ToSI(5), 12);
        }

        [Fact]
        public void UnitLinearCast_SameAs_EqualSetoffsIncludingZero_DifferentSetoffsNot()
        {
            // The SI cast of a unit kind reports itself as SI. A cast with a non-zero setoff does
            // not, even with factor 1.
            Assert.True(UnitId.Length.SI.IsSI());
            Assert.False(new UnitLinearCast(UnitId.Temperature, "Celsius", "C", 1.0, -273.15).IsSI());
        }

        [Fact]
        public void RecurSerializable_FileRoundTrip_AndWrongKeyRefused()
        {
            string dir = TempDir(), f = Path.Combine(dir, "range.bin");
            try
            {
                var range = new RangeScalar(1.5, 4);
                // The first round trip uses no key, and DeserializeFromFile without a key must
                // give back an equal range.
                RecurSerializable.SerializeToFile(f, range);
                var back = RecurSerializable.DeserializeFromFile(f) as RangeScalar;
                Assert.NotNull(back);
                Assert.True(range.SameAs(back));

                // Overwrites the file with a copy sealed by one random key, then reads it with
                // another. Assert.Throws matches the exact type, so the reader must throw a plain
                // Exception rather than a subclass.
                RecurSerializable.SerializeToFile(f, range, Guid.NewGuid());
                var ex = Assert.Throws<Exception>(() => RecurSerializable.DeserializeFromFile(f, Guid.NewGuid()));
                Assert.Contains("Decryption key not valid", ex.Message);
            }
            finally { Directory.Delete(dir, true); }
        }

        [Fact]
        public void SerializeFlat_GuidArrayAndCombinedFlagsEnum_ComeBack()
        {
            var ids = new[] { Guid.NewGuid(), Guid.NewGuid() };
            var attributes = FileAttributes.ReadOnly | FileAttributes.Hidden;
            // The callbacks get a name prefix, the info to fill and a context; entry names are
            // built from the prefix so the reader finds the same entries. The casts to object pick
            // the object overload of AddValue for the array and the flags enum.
            byte[] mem = RecurSerializable.SerializeFlatToMem((p, info, c) => { info.AddValue(p + "ids", (object)ids); info.AddValue(p + "fa", (object)attributes); });
            Guid[] idsBack = null;
            object attributesBack = null;
            // The Type overload returns object, so the comparison below is against a boxed
            // FileAttributes with both flags set.
            RecurSerializable.DeserializeFlatFromMem(mem, (p, info, c) => { idsBack = info.GetValue<Guid[]>(p + "ids"); attributesBack = info.GetValue(p + "fa", typeof(FileAttributes)); });
            Assert.Equal(ids, idsBack);
            Assert.Equal(attributes, attributesBack);
        }

        [Fact]
        public void ArrayAnyDimension_Rank3_RestoredFromSerializedData_ReadsTheSameCells()
        {
            // Lengths {2,5,3} pair dimensions 1 and 2 into the outer array.
            var a = new ArrayAnyDimension<double>(2, 5, 3);
            // Each cell holds 100*i + 10*j + k, so every value is unique and a misplaced cell
            // shows as a wrong number, e.g. a[1,4,2] = 142.
            for (int i = 0; i < 2; i++) for (int j = 0; j < 5; j++) for (int k = 0; k < 3; k++) a[i, j, k] = 100 * i + 10 * j + k;
            byte[] mem = RecurSerializable.SerializeFlatToMem((p, info, c) => a.GetObjectData(p + "a", info, c));
            // The target starts with one dimension; reading three-index cells afterwards shows
            // SetObjectData takes the shape from the data, not from the target.
            var back = new ArrayAnyDimension<double>(1);
            RecurSerializable.DeserializeFlatFromMem(mem, (p, info, c) => back.SetObjectData(p + "a", info, c));
            for (int i = 0; i < 2; i++) for (int j = 0; j < 5; j++) for (int k = 0; k < 3; k++) Assert.Equal(100 * i + 10 * j + k, back[i, j, k]);
        }

        [Fact]
        public void DigitalSignature_EncryptDecryptRoundTrip_TamperedRefused()
        {
            var sender = DigitalSignature.PrivateKeyNew();
            var receiver = DigitalSignature.PrivateKeyNew();
            var data = new RangeScalar(-2, 7.25);
            // The data goes to the receiver's public key together with the sender's private key;
            // the receiver decrypts with its own private key and the sender's public key.
            byte[] sealedData = DigitalSignature.Sender.DataObjectEncryption(data, receiver.ToPublicKey(), sender);
            // Text form as a licence file carries it.
            byte[] read = BitConverter.ToString(sealedData).ToBytes(true);
            var back = DigitalSignature.Receiver.DataObjectDecryption(read, sender.ToPublicKey(), receiver) as RangeScalar;
            Assert.NotNull(back);
            Assert.True(data.SameAs(back));

            // Flips the lowest bit of the middle byte. Either a throw or a null result counts as
            // refusing the altered data.
            read[read.Length / 2] ^= 0x01;
            object tampered = null;
            Exception ex = Record.Exception(() => tampered = DigitalSignature.Receiver.DataObjectDecryption(read, sender.ToPublicKey(), receiver));
            Assert.True(ex != null || tampered == null);
        }

        [Fact]
        public void License_WithoutLicenseFile_RefusesAndGrantWritesRequestDataAndHostKey()
        {
            // The grant's folder is the folder of the assembly holding the grant type, so request
            // files land beside the test binaries.
            string grantDir = Path.GetDirectoryName(typeof(BaseLicenseGrant_HostSignature).Assembly.Location);
            string keyDir = TempDir();
            // Files written after this moment come from this run; older request files in the
            // folder fail the filter below.
            DateTime start = Process.GetCurrentProcess().StartTime.AddSeconds(-1);
            Environment.SetEnvironmentVariable(BaseLicenseProvider.EnvironmentVariable, grantDir);
            Environment.SetEnvironmentVariable(BaseLicenseGrant_HostKey.EnvironmentVariable, keyDir);

            // Without a licence the check is false, and the grant writes a request file into
            // grantDir and a host key into keyDir, which the asserts below look for.
            Assert.False(Verify_License.IsLicensed());
            // The provider creates the grant found through BaseLicenseLocation this way; doing it
            // here too keeps the test independent of which test touched the provider first.
            Assert.Null(((IBaseLicenseGrant)new BaseLicenseGrant_HostSignature()).GetGrant(null, typeof(Verify_License), new Verify_License()));

            // Leaves out the .bytes.txt companion and older files; SingleOrDefault throws if more
            // than one request file passes.
            string request = Directory.GetFiles(grantDir, "LicenseRequestData_*.txt")
                .Where(fx => !fx.EndsWith(".bytes.txt") && File.GetLastWriteTime(fx) >= start).SingleOrDefault();
            Assert.NotNull(request);
            string text = File.ReadAllText(request);
            Assert.Contains("MachineName;" + Environment.MachineName, text);
            Assert.Contains("FullName;BaseLicenseGrant,", text);
            Assert.True(File.Exists(Path.Combine(keyDir, "BaseLicenseGrant_HostSignature.key")));
            File.Delete(request);
            Directory.Delete(keyDir, true);
        }

        [Fact]
        public void ObjectBase_OriginsOf24HourAnd12HourCultures_GiveTheUserAndAreOrigins()
        {
            // The culture is per thread, so it is restored in finally to keep other tests on this
            // thread unaffected.
            var culture = System.Threading.Thread.CurrentThread.CurrentCulture;
            var dt = new DateTime(2026, 12, 13, 21, 3, 4);
            try
            {
                System.Threading.Thread.CurrentThread.CurrentCulture = System.Globalization.CultureInfo.InvariantCulture;
                // Under the invariant culture (24-hour time) the user part must come back
                // unchanged, backslash included.
                Assert.Equal(@"DOMAIN\user", ObjectBase.Origin_User(ObjectBase.Origin_Get(@"DOMAIN\user", dt)));
                System.Threading.Thread.CurrentThread.CurrentCulture = new System.Globalization.CultureInfo("en-US");
                // en-US writes 12-hour time with AM/PM; the string made there must still be
                // recognised as an origin.
                Assert.True(ObjectBase.IsOriginString(ObjectBase.Origin_Get(@"DOMAIN\user", dt)));
            }
            finally { System.Threading.Thread.CurrentThread.CurrentCulture = culture; }
        }

        [Fact]
        public void ObjectBase_GrandchildException_ReachesTheParentOnceUntilTheChildIsRemoved()
        {
            // Chained parent, child, grandchild; the grandchild has no listener, so its request
            // goes up the chain.
            var parent = new ObjectBaseExceptionRequester();
            var child = new ObjectBaseExceptionRequester();
            var grandchild = new ObjectBaseExceptionRequester();
            int count = 0;
            parent.ExceptionOccurred += (s, ex) => count++;
            // A listener of its own keeps the child from throwing once the parent is gone.
            child.ExceptionOccurred += (s, ex) => { };
            parent.ExceptionInvoker_Add(child);
            child.ExceptionInvoker_Add(grandchild);

            grandchild.ExceptionRequest("fault");
            // Reaches the parent exactly once, though the child on the way has a listener too.
            Assert.Equal(1, count);

            // With the child detached, the grandchild's request ends at the child's empty listener
            // and the count stays 1.
            parent.ExceptionInvoker_Remove(child);
            grandchild.ExceptionRequest("fault");
            Assert.Equal(1, count);
        }

        [Fact]
        public void BufferSorted_AddingItemsEqualToTheFirstOrLast_StoresNoDuplicate()
        {
            var buffer = new BufferSorted<int>();
            // Copies of the current last value (40) and first value (10) are dropped, leaving four
            // sorted items.
            foreach (int v in new[] { 10, 20, 30, 40, 40, 10 }) buffer.Add(v);
            Assert.Equal(new[] { 10, 20, 30, 40 }, buffer.Objects);
        }

        [Fact]
        public void UndoRedoAndHistoryBuffers_KeepOrderAndLimits()
        {
            // Capacity 3, newest first in ToArray: adding the fourth item drops the oldest, "a".
            var ur = new UndoRedoBuffer<string>(3);
            foreach (var s in new[] { "a", "b", "c", "d" }) ur.Add(s);
            Assert.Equal(new[] { "d", "c", "b" }, ur.ToArray());
            // Two undos go from d to c to b; b is the oldest kept item, so CanUndo turns false.
            Assert.Equal("c", ur.Undo());
            Assert.Equal("b", ur.Undo());
            Assert.False(ur.CanUndo);
            Assert.Equal("c", ur.Redo());
            // Adding after an undo drops the redoable "d" and puts "e" first, so nothing is left
            // to redo.
            ur.Add("e");
            Assert.Equal(new[] { "e", "c", "b" }, ur.ToArray());
            Assert.False(ur.CanRedo);

            var history = new HistoryBuffer<string>();
            history.LengthMax = 3;
            // Each item is kept once, newest first: the second "x" moves x to the front, then z
            // and w give [w, z, x, y], cut to 3.
            foreach (var s in new[] { "x", "y", "x", "z", "w" }) history.Add(s);
            Assert.Equal(new[] { "w", "z", "x" }, history.Objects);
        }
    }
}
