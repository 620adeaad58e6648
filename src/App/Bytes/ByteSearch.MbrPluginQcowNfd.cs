/*
 * Provides several disk-image back ends. It walks MBR and extended partition chains into a flat
 * list of entries. It drives disk readers whose methods are called by reflection on a type loaded
 * from a separate assembly. It reads an image with a big-endian header, whose data sits behind a
 * two-level cluster table and may be compressed, AES-encrypted or taken from a backing image. It
 * opens signature-checked images whose data length selects one of six two-head geometries. Each
 * back end runs create, open, read and dispose on its own context object, and its open method
 * resets that context on failure. Reads are checked against TotalSectors times SectorSize before
 * any data is touched, and status codes are 0 for success and negative otherwise.
 */
using System;
using System.IO;
using System.Reflection;
using System.Security.Cryptography;

namespace App.Bytes{
internal partial class ByteSearch{
// Reads the partition table at sector (the MBR, or an EBR inside the extended partition that
// starts at extendedBase; 0 while still in the MBR) and stores each entry with its absolute start.
public static int ScanPartitionTable(Buffers.Tag driver,uint sector,uint extendedBase,uint maxEntries,
ref uint entryCount,Buffers.EntrySpan entries){
// Each record is read into its own local before its type byte is tested; Byte4 holds the partition
// type and DWord8 the start sector relative to the table being read.
Buffers.FileHeader primary=default(Buffers.FileHeader); Buffers.FileHeader extended=default(Buffers.FileHeader);
Buffers.FileHeader extendedLba=default(Buffers.FileHeader); Buffers.FileHeader link=default(Buffers.FileHeader);
Buffers.BlockBuffer block=new Buffers.BlockBuffer();
Buffers.BufferPointer data;
data=Buffers.BlockBuffer.GetBuffer(Buffers.BlockBuffer.Identity(block));
int status;
// The whole table sector is read at byte offset sector*512; the product is computed as long, so
// large sector numbers do not wrap.
status=ReadFromDriver(driver,sector*0x200L,Buffers.BlockBuffer.BufferSize(),data);
if(status!=0)
return status;
// Without the trailing bytes 0x55, 0xAA the sector is not a partition table, and -206 is returned,
// which also aborts every outer recursive scan.
if(  block.Trailer[0]!=0x55   ||   block.Trailer[1]!=0xaa   )
return -206;
// Only the four slots of this sector are visited; deeper tables are reached by recursion, so
// entries come out depth first, with a link's entries stored before the slots after it.
for(uint index=0u;index<4;index++){
block.ReadRecord(ref primary,(int)index);
// Types 5, 15 and 133 are all followed as links to a further table.
bool isExtended=primary.Byte4==5;
if(!isExtended){
block.ReadRecord(ref extended,(int)index);
isExtended=extended.Byte4==15;
}
if(!isExtended){
block.ReadRecord(ref extendedLba,(int)index);
isExtended=extendedLba.Byte4==133;
}
if(isExtended){
block.ReadRecord(ref link,(int)index);
// Links are relative to the start of the extended partition; a link that does not move forward
// would loop.
uint next=link.DWord8+extendedBase;
if(next<=sector)
continue;
// The first link found in the MBR sets extendedBase to its own absolute sector, and every deeper
// table keeps that base; e.g. an MBR link at 2048 scans sector 2048 with base 2048, and a link
// value of 100 found there points to sector 2148.
status=ScanPartitionTable(driver,next,extendedBase!=0?extendedBase:next,maxEntries,ref entryCount,entries);
if(status!=0)
return status;
// Reaching maxEntries inside the nested scan ends this level as well, so no further slots are
// read.
if(maxEntries==entryCount)
return 0;
continue;
}
Buffers.FileHeader typeEntry=default(Buffers.FileHeader);
block.ReadRecord(ref typeEntry,(int)index);
// Type 142 entries are not stored here; ReadVolumeMetadata gets their absolute start together with
// the same count and list, and adds its own entries.
if(typeEntry.Byte4==142){
Buffers.FileHeader volume=default(Buffers.FileHeader);
block.ReadRecord(ref volume,(int)index);
status=ReadVolumeMetadata(driver,volume.DWord8+sector,maxEntries,ref entryCount,entries);
if(status!=0)
return status;
if(maxEntries==entryCount)
return 0;
continue;
}
Buffers.FileHeader entry=default(Buffers.FileHeader);
block.ReadRecord(ref entry,(int)index);
// Type 0 marks an unused slot, which is neither stored nor counted.
if(entry.Byte4==0)
continue;
// With a null list the entries are only counted, not stored.
if(Buffers.EntrySpan.AreNotEqual(entries,null)){
Buffers.FileHeader stored=default(Buffers.FileHeader);
block.ReadRecord(ref stored,(int)index);
entries[(int)entryCount]=stored;{
Buffers.FileHeader rebased=entries[(int)entryCount];
// Start sectors are made absolute by adding the sector of the table that holds them; e.g. start 63
// in a table at sector 4000 is stored as 4063.
rebased.DWord8+=sector;
entries[(int)entryCount]=rebased;
}
}
// The count grows whether or not a list was given, and reaching maxEntries ends the scan with
// success.
entryCount++;
if(maxEntries==entryCount)
return 0;
}
return 0;
}
public static void SortSectors(Buffers.EntrySpan entries,uint count)
{
// Only the first count items are sorted, in EntryComparer order; items past count stay where they
// are.
Array.Sort(entries.Items,0,(int)count,new Buffers.EntryComparer());
}
public static Buffers.Binding CreateImageSession()
{
return new Buffers.Binding();
}
public static void ResetImageSession(Buffers.Binding session)
{
// With the geometry zeroed, any read or write of at least one byte at offset zero or later fails
// the bounds check with -207 until OpenDisk fills the geometry again.
session.Owner.TotalSectors=0u;
session.Owner.Heads=0u;
session.Owner.SectorsPerTrack=0u;
session.Owner.SectorSize=0u;
session.Holder=null;
session.Value=null;
}
public static void CloseImageSession(Buffers.Binding session)
{
// Close and Free run only when both a loader and a handle were stored by a successful OpenDisk.
if(session.Holder!=null&&session.Value!=null){
CloseNative(session.Holder,session.Value);
FreeNative(session.Holder,session.Value);
}
ResetImageSession(session);
}
public static int OpenDisk(Buffers.Binding session,Buffers.TypeHolder holder,
Buffers.BytePointer path,byte mode){
// The handle comes from the loaded type's Allocate and is passed back to every later native call;
// a null handle gives -207.
object handle=AllocateNative(holder);
if(handle==null)
return -207;
ConstructNative(holder,handle);
// OpenNative returns 1 on success; on failure the handle is closed and nothing is stored in the
// session.
if(OpenNative(holder,handle,path,mode)==0){
CloseNative(holder,handle);
return -207;
}
// The four values from GetDiskInfo become the session geometry that later reads and writes are
// bounds-checked against.
QueryDiskInfo(holder,handle,ref session.Owner);
session.Holder=holder;
session.Value=handle;
return 0;
}
public static void QueryGeometry(Buffers.Binding session,ref Buffers.DiskGeometry2 geometry)
{
// The geometry comes from the loader type's TestStruct, not from the open handle, and
// session.Owner is left unchanged.
ReadGeometryNative(session.Holder,ref geometry);
}
public static void GetCurrentGeometry(Buffers.Binding session,
ref Buffers.DiskGeometry2 geometry){
geometry=session.Owner;
}
public static void SetCurrentGeometry(Buffers.Binding session,ref Buffers.DiskGeometry2 geometry)
{
// Replacing the geometry also changes the limit used by the bounds checks in ReadSectors and
// WriteSectors.
session.Owner=geometry;
}
public static int ReadSectors(Buffers.Binding session,long offset,
uint length,Buffers.BufferPointer target){
// Both factors are widened to 64 bits before multiplying, so the limit cannot wrap; e.g. 2048
// sectors of 512 bytes allow offset+length up to 1048576.
if(offset+(long)(ulong)length>(long)((ulong)session.Owner.TotalSectors*(ulong)session.Owner.SectorSize))
return -207;
// A native result of 1 maps to 0, and a failed read maps to -202.
if(ReadNative(session.Holder,session.Value,offset,length,target)!=0)
return 0;
return -202;
}
public static int WriteSectors(Buffers.Binding session,long offset,
uint length,Buffers.BytePointer source){
if(offset+(long)(ulong)length>(long)((ulong)session.Owner.TotalSectors*(ulong)session.Owner.SectorSize))
return -207;
// A native result of 1 maps to 0, and a failed write maps to -203.
if(WriteNative(session.Holder,session.Value,offset,length,source)!=0)
return 0;
return -203;
}
public static Buffers.TypeHolder CreateNativeLoader()
{
return new Buffers.TypeHolder();
}
public static void ClearLoaderType(Buffers.TypeHolder holder)
{
holder.Type=null;
}
public static void UnloadLoader(Buffers.TypeHolder holder)
{
// Only the stored type is dropped; the assembly loaded by LoadLoaderAssembly is not unloaded here.
ClearLoaderType(holder);
}
public static int LoadLoaderAssembly(Buffers.TypeHolder holder,Buffers.BytePointer baseName)
{
Buffers.BufferPointer suffixStorage=new Buffers.BufferPointer(0x100u);
Buffers.NativeString suffix=default(Buffers.NativeString);
suffix.Bytes=Buffers.BufferPointer.ToBytePointer(ref suffixStorage);
Buffers.NativeString name=default(Buffers.NativeString);
Buffers.StringBuffer builder=default(Buffers.StringBuffer);
Buffers.BufferPointer builderStorage=new Buffers.BufferPointer(0x200u);
Buffers.NativeString result;
result=default(Buffers.NativeString);
// The assembly path is baseName followed by the .dll suffix, built in a 512-byte buffer.
AssignBytes(ref name,baseName);
InitBuffer(ref builder,builderStorage,0u,0x200u);
TryAppendSlice(ref builder,ref name);
SetFromString(ref suffix,".dll",Buffers.NativeString.EncodingKind);
TryAppendSlice(ref builder,ref suffix);
GetBufferSlice(ref builder,ref result);
Assembly assembly;
try{
// Any exception from LoadFrom, such as a missing or invalid file, becomes -207 instead of
// propagating.
assembly=Assembly.LoadFrom(result.ToText());
}catch{
return -207;
}
if(assembly==null)
return -207;
// The builder is reused: resetting Length drops the path, and the type name becomes the fixed
// prefix literal followed by the same base name, without the suffix.
builder.Length=0u;
SetFromString(ref suffix,"ndnl.",Buffers.NativeString.EncodingKind);
TryAppendSlice(ref builder,ref suffix);
TryAppendSlice(ref builder,ref name);
GetBufferSlice(ref builder,ref result);
// GetType returns null instead of throwing when the type is absent, which maps to -207;
// holder.Type is set only after both the load and the lookup succeed.
Type loaderType=assembly.GetType(result.ToText());
if(loaderType==null)
return -207;
holder.Type=loaderType;
return 0;
}
public static uint GetPlatform(Buffers.TypeHolder holder)
{
object[] arguments=new object[0];
// Every native call is an InvokeMember on a public static method of the loaded type, so a missing
// member throws MissingMethodException, and the cast throws if the result is not a uint.
object returned=holder.Type.InvokeMember("GetPlatform",
BindingFlags.Static|BindingFlags.Public|BindingFlags.InvokeMethod,
null,null,arguments);
uint platform=(uint)returned;
return platform;
}
public static uint GetVersion(Buffers.TypeHolder holder)
{
object[] arguments=new object[0];
object returned=holder.Type.InvokeMember("GetVersion",
BindingFlags.Static|BindingFlags.Public|BindingFlags.InvokeMethod,
null,null,arguments);
uint version=(uint)returned;
return version;
}
public static object AllocateNative(Buffers.TypeHolder holder)
{
object[] arguments=new object[0];
object handle=holder.Type.InvokeMember("Allocate",
BindingFlags.Static|BindingFlags.Public|BindingFlags.InvokeMethod,
null,null,arguments);
return handle;
}
public static void FreeNative(Buffers.TypeHolder holder,object handle)
{
object[] arguments=new object[1];
arguments[0]=handle;
holder.Type.InvokeMember("Free",
BindingFlags.Static|BindingFlags.Public|BindingFlags.InvokeMethod,
null,null,arguments);
}
public static void ConstructNative(Buffers.TypeHolder holder,object handle)
{
object[] arguments=new object[1];
arguments[0]=handle;
holder.Type.InvokeMember("Construct",
BindingFlags.Static|BindingFlags.Public|BindingFlags.InvokeMethod,
null,null,arguments);
}
public static void CloseNative(Buffers.TypeHolder holder,object handle)
{
object[] arguments=new object[1];
arguments[0]=handle;
holder.Type.InvokeMember("Close",
BindingFlags.Static|BindingFlags.Public|BindingFlags.InvokeMethod,
null,null,arguments);
}
public static byte OpenNative(Buffers.TypeHolder holder,object handle,Buffers.BytePointer path,
byte mode)
{
Buffers.NativeString pathString;
pathString=default(Buffers.NativeString);
AssignBytes(ref pathString,path);
object[] arguments=new object[3];
arguments[0]=handle;
arguments[1]=pathString.ToText();
// Any nonzero mode byte is passed as true.
arguments[2]=(mode!=0?true:false);
object returned=holder.Type.InvokeMember("Open",
BindingFlags.Static|BindingFlags.Public|BindingFlags.InvokeMethod,
null,null,arguments);
byte opened=(byte)((bool)returned==true?1:0);
return opened;
}
public static void ReadGeometryNative(Buffers.TypeHolder holder,ref Buffers.DiskGeometry2 geometry)
{
object[] arguments=new object[0];
// The returned array is read at indexes 0 to 3 as total sectors, heads, sectors per track and
// sector size, so it needs at least four elements.
object returned=holder.Type.InvokeMember("TestStruct",
BindingFlags.Static|BindingFlags.Public|BindingFlags.InvokeMethod,
null,null,arguments);
uint[] values=(uint[])returned;
geometry.TotalSectors=values[0];
geometry.Heads=values[1];
geometry.SectorsPerTrack=values[2];
geometry.SectorSize=values[3];
}
public static void QueryDiskInfo(Buffers.TypeHolder holder,object handle,ref Buffers.DiskGeometry2 geometry)
{
object[] arguments=new object[1];
arguments[0]=handle;
object returned=holder.Type.InvokeMember("GetDiskInfo",
BindingFlags.Static|BindingFlags.Public|BindingFlags.InvokeMethod,
null,null,arguments);
uint[] values=(uint[])returned;
geometry.TotalSectors=values[0];
geometry.Heads=values[1];
geometry.SectorsPerTrack=values[2];
geometry.SectorSize=values[3];
}
public static byte ReadNative(Buffers.TypeHolder holder,object handle,long offset,
uint length,Buffers.BufferPointer target){
object[] arguments=new object[5];
arguments[0]=handle;
arguments[1]=offset;
arguments[2]=length;
// The native read writes straight into target's backing byte array at its offset; target must wrap
// a ByteArrayMemory, or the cast throws.
arguments[3]=((Buffers.ByteArrayMemory)target.Storage).Bytes;
arguments[4]=(uint)target.Offset;
object returned=holder.Type.InvokeMember("Read",
BindingFlags.Static|BindingFlags.Public|BindingFlags.InvokeMethod,
null,null,arguments);
byte succeeded;
succeeded=(byte)((bool)returned==true?1:0);
return succeeded;
}
public static byte WriteNative(Buffers.TypeHolder holder,object handle,long offset,
uint length,Buffers.BytePointer source){
object[] arguments=new object[5];
arguments[0]=handle;
arguments[1]=offset;
arguments[2]=length;
// The native write reads straight from source's backing byte array at its offset; source must wrap
// a ByteArrayMemory, or the cast throws.
arguments[3]=((Buffers.ByteArrayMemory)source.Buffer).Bytes;
arguments[4]=(uint)source.Offset;
object returned=holder.Type.InvokeMember("Write",
BindingFlags.Static|BindingFlags.Public|BindingFlags.InvokeMethod,
null,null,arguments);
byte succeeded;
succeeded=(byte)((bool)returned==true?1:0);
return succeeded;
}
public static Buffers.Encryptor CreateDiskContext()
{
return new Buffers.Encryptor();
}
public static void ResetDiskContext(Buffers.Encryptor context)
{
// Resetting only drops references, so DisposeDiskContext must run first to close the stream and
// the backing driver and to release the buffers.
context.Geometry.TotalSectors=0u;
context.Geometry.Heads=0u;
context.Geometry.SectorsPerTrack=0u;
context.Geometry.SectorSize=0u;
context.Stream=null;
context.TagInfo=null;
Buffers.BufferCursor l1Table=Buffers.BufferCursor.Unbox(null);
context.PrimaryTable=l1Table;
Buffers.BufferCursor l2Table=Buffers.BufferCursor.Unbox(null);
context.SecondaryTable=l2Table;
Buffers.BufferPointer clusterBuffer=Buffers.BufferPointer.FromValue(null);
context.CacheBuffer=clusterBuffer;
Buffers.BufferPointer compressedBuffer=Buffers.BufferPointer.FromValue(null);
context.ScratchBuffer=compressedBuffer;
context.Cipher=null;
}
public static void DisposeDiskContext(Buffers.Encryptor context)
{
// Each resource is released only if present, so a half-opened context can be disposed after a
// failed open; the final reset readies the context for another open.
if(context.Stream!=null)
CloseStream(context.Stream);
if(context.TagInfo!=null){
CloseDriver(context.TagInfo);
ReleaseObject(context.TagInfo);
}
if(Buffers.BufferCursor.Differs(context.PrimaryTable,null))
ReleaseObject(context.PrimaryTable);
if(Buffers.BufferCursor.Differs(context.SecondaryTable,null))
ReleaseObject(context.SecondaryTable);
if(Buffers.BufferPointer.AreNotEqual(context.CacheBuffer,null))
ReleaseBuffer(context.CacheBuffer);
if(Buffers.BufferPointer.AreNotEqual(context.ScratchBuffer,null))
ReleaseBuffer(context.ScratchBuffer);
ResetDiskContext(context);
}
public static int OpenImage(Buffers.Encryptor context,Buffers.BytePointer path,byte mode)
{
Buffers.BytePointer noKey=Buffers.BytePointer.FromValue(null);
// Without a key, unencrypted images open normally, and an encrypted one fails with -210.
int status=OpenImageWithKey(context,path,mode,noKey,0u);
return status;
}
public static int OpenImageWithKey(Buffers.Encryptor context,Buffers.BytePointer path,byte mode,
Buffers.BytePointer key,uint keyLength){
Buffers.BufferPointer nameStorage=new Buffers.BufferPointer(0x410u);
Buffers.BufferPointer baseStorage=new Buffers.BufferPointer(260u);
Buffers.BufferPointer backingStorage=new Buffers.BufferPointer(260u);
int status;
// The do/while(false) lets every failure break out to one cleanup path that disposes the context
// and returns the status; success returns 0 from inside the loop.
do{
if(TryOpenFile(path,mode,ref context.Stream)==0){
status=-201;break;
}
Buffers.BufferPointer header=Buffers.HeaderRecord2.GetBuffer(Buffers.HeaderRecord2.Identity(context.Header));
if(TryReadBlock(context.Stream,0L,Buffers.HeaderRecord2.RecordSize(),header)==0){
status=-202;break;
}
// Header integers are stored big-endian and swapped before use; the first must equal the fixed
// magic value and the next must be 1, otherwise -206 is returned.
if(SwapUInt32(context.Header.Version)!=0x514649fbu){
status=-206;break;
}
if(SwapUInt32(context.Header.Flags)!=1u){
status=-206;break;
}
ulong imageSize=SwapUInt64(context.Header.Size);
// Kind is the cluster size in bits, 9 to 16 (512 bytes to 64 KiB), and Mode is the bit count of
// second-level entries per table, 6 to 13; an image size of 0 or 1 byte is rejected.
if(imageSize<=1||context.Header.Kind<9u||context.Header.Kind>16u){
status=-206;break;
}
if(context.Header.Mode<6u||context.Header.Mode>13u){
status=-206;break;
}
context.Flags=0;
// Count selects the cipher: 0 means plain clusters, 1 needs a 16-byte key and turns on AES-128
// decryption, and any other value gives -206.
uint method=SwapUInt32(context.Header.Count);
if(method==1u){
if(Buffers.BytePointer.AreEqual(key,null)){
status=-210;break;
}
if(keyLength!=16){
status=-211;break;
}
context.Flags=1;
context.Cipher=new RijndaelManaged();
byte[] keyBytes=new byte[16];
// Exactly 16 bytes are copied from key into a new array for the cipher.
for(int i=0;i<16;i++)
keyBytes[i]=key[i];
context.Cipher.KeySize=128;
context.Cipher.Key=keyBytes;
}
else if(method!=0u){
status=-206;break;
}
context.PrimaryOffset=SwapUInt64(context.Header.Offset);
// TableSize is the number of image bytes covered by one first-level entry; e.g. Kind 12 and Mode 9
// give 4096-byte clusters, 512 clusters per table, so 2 MiB per entry.
context.TableSize=1uL<<(int)(context.Header.Kind+context.Header.Mode);
// The limit keeps PrimaryCount*8 below int.MaxValue, so the table size fits the uint and int casts
// below; e.g. a 1 GiB image at 2 MiB per entry needs 512 entries, which is 4096 bytes.
if(imageSize/context.TableSize>=(ulong)(int.MaxValue/8)){
status=-206;break;
}
context.PrimaryCount=(uint)DivideRoundUpInt64((long)SwapUInt64(context.Header.Size),(long)context.TableSize);
context.PrimarySize=(ulong)context.PrimaryCount*8uL;
Buffers.BufferPointer l1Storage=CreateBuffer((uint)context.PrimarySize);
Buffers.BufferCursor l1Table=Buffers.BufferCursor.FromPointer(ref l1Storage);
context.PrimaryTable=l1Table;
if(Buffers.BufferCursor.IsSameCursor(context.PrimaryTable,null)){
status=-205;break;
}
context.ClusterSize=1uL<<(int)context.Header.Kind;
// The second-level table has one 8-byte entry per cluster of a TableSize span, 1<<Mode entries in
// all; with Mode 9 that is 512 entries, or 4096 bytes, and only one such table is held at a time.
context.SecondaryCount=(uint)DivideRoundUpInt64((long)context.TableSize,(long)context.ClusterSize);
context.SecondarySize=(ulong)context.SecondaryCount*8uL;
Buffers.BufferPointer l2Storage=CreateBuffer((uint)context.SecondarySize);
Buffers.BufferCursor l2Table=Buffers.BufferCursor.FromPointer(ref l2Storage);
context.SecondaryTable=l2Table;
if(Buffers.BufferCursor.IsSameCursor(context.SecondaryTable,null)){
status=-205;break;
}
// uint.MaxValue marks that no second-level table is loaded, so the first read of any index fetches
// one.
context.CachedIndex=uint.MaxValue;
long fileLength=0;
if(TryGetLength(context.Stream,ref fileLength)==0){
status=-204;break;
}
// DataOffset is the header plus the first-level table, rounded up to a whole cluster; e.g. 4144
// bytes with 4096-byte clusters round up to 8192.
context.DataOffset=(ulong)DivideRoundUpInt64(Buffers.HeaderRecord2.RecordSize()+context.PrimaryCount*8u,1L<<(int)context.Header.Kind)*(1uL<<(int)context.Header.Kind);
context.DataSize=(ulong)fileLength;
Buffers.BufferPointer l1Buffer=Buffers.BufferCursor.ToPointer(ref context.PrimaryTable);
if(TryReadBlock(context.Stream,(long)context.PrimaryOffset,(uint)context.PrimarySize,l1Buffer)==0){
status=-202;break;
}
// The reported geometry is fixed at 16 heads, 63 sectors per track and 512-byte sectors;
// TotalSectors drops any tail shorter than one sector.
context.Geometry.TotalSectors=(uint)(SwapUInt64(context.Header.Size)/0x200uL);
context.Geometry.Heads=0x10u;
context.Geometry.SectorsPerTrack=0x3fu;
context.Geometry.SectorSize=0x200u;
// The compressed-input buffer and the cluster cache each get 16 bytes beyond one cluster.
Buffers.BufferPointer compressedBuffer=CreateBuffer((uint)context.ClusterSize+0x10u);
context.ScratchBuffer=compressedBuffer;
if(Buffers.BufferPointer.AreEqual(context.ScratchBuffer,null)){
status=-205;break;
}
// CachedBlock 0 means no cluster is cached; a cluster offset of 0 is handled as unallocated before
// the cache is consulted, so it never matches by mistake.
context.CachedBlock=0uL;
Buffers.BufferPointer clusterBuffer=CreateBuffer((uint)context.ClusterSize+0x10u);
context.CacheBuffer=clusterBuffer;
if(Buffers.BufferPointer.AreEqual(context.CacheBuffer,null)){
status=-205;break;
}
// OffsetMask keeps the low 63-Kind bits of a second-level entry as a file offset; e.g. Kind 12
// keeps bits 0 to 50, and bits 51 to 62 then hold a compressed length.
context.OffsetMask=(1uL<<63-(int)context.Header.Kind)-1uL;
ulong backingOffset=SwapUInt64(context.Header.Stamp);
// A nonzero Stamp is the file offset of a backing image name whose byte length is in Checksum,
// capped at 1023 so it fits nameStorage.
if(backingOffset!=0){
Buffers.NativeString imagePath=default(Buffers.NativeString);
Buffers.NativeString backingName=default(Buffers.NativeString);
Buffers.StringBuffer baseBuffer=default(Buffers.StringBuffer);
Buffers.StringBuffer backingBuffer=default(Buffers.StringBuffer);
uint nameLength=SwapUInt32(context.Header.Checksum);
if(nameLength>0x3ff)
nameLength=0x3ff;
if(TryReadBlock(context.Stream,(long)backingOffset,nameLength,nameStorage)==0){
status=-202;break;
}
Buffers.BytePointer terminator=ResolveBytePointer(Buffers.NativeString.EncodingKind);
// A failed search for the terminator gives -206; a ByteLength of uint.MaxValue from the search is
// replaced by the whole read length.
if(FindByteSequence(Buffers.BufferPointer.ToBytePointer(ref nameStorage),nameLength,terminator,ref backingName.ByteLength)==0){
status=-206;break;
}
Buffers.BytePointer nameBytes=Buffers.BufferPointer.ToBytePointer(ref nameStorage);
backingName.Bytes=nameBytes;
if(backingName.ByteLength==uint.MaxValue)
backingName.ByteLength=nameLength;
if(MatchByMode(ref backingName)==0){
status=-206;break;
}
AssignBytes(ref imagePath,path);
InitBuffer(ref baseBuffer,baseStorage,0u,260u);
InitBuffer(ref backingBuffer,backingStorage,0u,260u);
// The backing name is resolved against the image path into 260-byte buffers and then
// NUL-terminated; a failure at either step gives -206.
if(ResolveRelativePath(ref backingName,ref imagePath,ref baseBuffer,ref backingBuffer)==0){
status=-206;break;
}
if(TryAppendNul(ref backingBuffer)==0){
status=-206;break;
}
Buffers.BytePointer backingPath=Buffers.BufferPointer.ToBytePointer(ref backingStorage);
// The backing image is opened as a plain image, and its driver is kept in TagInfo; unallocated
// areas are then read from it at the same virtual offset.
status=OpenPlainImage(context,backingPath);
if(status!=0)
break;
}
return 0;
}while(false);
// Disposal closes everything opened so far, including the stream and the tables, so a failed open
// leaves the context reset.
DisposeDiskContext(context);
return status;
}
public static int OpenPlainImage(Buffers.Encryptor context,Buffers.BytePointer path)
{
Buffers.DiskGeometry2 geometry=default(Buffers.DiskGeometry2);
geometry.TotalSectors=0u;geometry.Heads=0u;
geometry.SectorsPerTrack=0u;geometry.SectorSize=0u;
Buffers.Tag driver=CreateDriver();
if(driver==null)
return -205;
// The first Dispatch attempt passes only the path; if it fails, InvokeWithRef is tried with this
// image's geometry, and only a failure of that second attempt is returned.
int status=Dispatch(driver,path,1,18u);
if(status!=0){
status=InvokeWithRef(driver,path,1,0u,ref context.Geometry);
if(status!=0){
ReleaseObject(driver);
return status;
}
}
QueryGeometry(driver,ref geometry);
// The backing image must match this image in sector size and total sectors; otherwise its driver
// is closed and released, TagInfo stays unset, and -206 is returned.
if(context.Geometry.SectorSize!=geometry.SectorSize
||context.Geometry.TotalSectors!=geometry.TotalSectors){
CloseDriver(driver);ReleaseObject(driver);
return -206;
}
context.TagInfo=driver;
return 0;
}
public static void GetImageGeometry(Buffers.Encryptor context,ref Buffers.DiskGeometry2 geometry)
{
geometry=context.Geometry;
}
public static int ReadImageBytes(Buffers.Encryptor context,long offset,
uint length,Buffers.BufferPointer target){
if(offset+(long)(ulong)length>(long)((ulong)context.Geometry.TotalSectors*(ulong)context.Geometry.SectorSize))
return -207;
Buffers.ClusterRange range=default(Buffers.ClusterRange);
// The request is split at TableSize boundaries so that each ReadSectorBlock call stays inside one
// first-level entry, and target advances by each piece's length so the pieces land back to back.
InitChunkCursor(ref range,(uint)context.TableSize,(ulong)offset,length);
while(HasChunkRemaining(ref range)!=0){
int status=ReadSectorBlock(context,range.ChunkIndex,range.ChunkOffset,
range.ChunkLength,target);
if(status!=0)
return status;
target=Buffers.BufferPointer.Add(ref target,(int)range.ChunkLength);
AdvanceChunkCursor(ref range);
}
return 0;
}
public static int ReadSectorBlock(Buffers.Encryptor context,uint l1Index,uint offset,
uint length,Buffers.BufferPointer target){
// A zero first-level entry means no table exists for this span: without a backing image the bytes
// read as zero, and otherwise they come from the backing image at l1Index*TableSize+offset.
if(SwapUInt64(context.PrimaryTable[(int)l1Index])==0){
if(context.TagInfo==null){
Buffers.BufferPointer.Fill(target,0,(int)length);
return 0;
}
long backingOffset;
backingOffset=(long)l1Index*(long)context.TableSize+(long)offset;
return ReadFromDriver(context.TagInfo,backingOffset,length,target);
}
Buffers.BitCursor cursor=default(Buffers.BitCursor);
// Within one span the read is split per cluster, and each piece goes to ReadEncryptedSector with
// its second-level index.
InitBitCursor(ref cursor,(uint)context.ClusterSize,offset,length);
while(HasBitsRemaining(ref cursor)!=0){
int status=ReadEncryptedSector(context,l1Index,cursor.SectorIndex,
cursor.SectorOffset,cursor.SectorLength,target);
if(status!=0)
return status;
target=Buffers.BufferPointer.Add(ref target,(int)cursor.SectorLength);
AdvanceBitCursor(ref cursor);
}
return 0;
}
public static int ReadEncryptedSector(Buffers.Encryptor context,uint l1Index,uint l2Index,uint offset,
uint length,Buffers.BufferPointer target){
// Only one second-level table is cached; a new first-level index reloads it, and a failed load
// clears CachedIndex so the next read tries again.
if(l1Index!=context.CachedIndex){
Buffers.BufferPointer l2Buffer=Buffers.BufferCursor.ToPointer(ref context.SecondaryTable);
if(TryReadBlock(context.Stream,(long)SwapUInt64(context.PrimaryTable[(int)l1Index]),
(uint)context.SecondarySize,l2Buffer)==0){
context.CachedIndex=uint.MaxValue;
return -202;
}
context.CachedIndex=l1Index;
}
ulong clusterOffset;
clusterOffset=SwapUInt64(context.SecondaryTable[(int)l2Index]);
// An unallocated cluster reads as zeros, or from the backing image at its full virtual offset;
// e.g. l1Index 1, l2Index 3 and offset 10 with 2 MiB spans and 4096-byte clusters give 2109450.
if(clusterOffset==0uL){
if(context.TagInfo==null){
Buffers.BufferPointer.Fill(target,0,(int)length);
return 0;
}
long backingOffset;
backingOffset=(long)l1Index*(long)context.TableSize+(long)l2Index*(long)context.ClusterSize+(long)offset;
return ReadFromDriver(context.TagInfo,backingOffset,length,target);
}
// The top bit marks a compressed cluster: it is inflated into CacheBuffer unless that descriptor
// is already cached, and then the requested slice is copied out.
if(0uL!=(clusterOffset&0x8000000000000000)){
if(clusterOffset!=context.CachedBlock){
int status;
status=LoadKeyBlock(context,clusterOffset);
if(status!=0)
return status;
}
Buffers.BufferPointer source=Buffers.BufferPointer.Add(ref context.CacheBuffer,(int)offset);
Buffers.BytePointer sourceBytes=Buffers.BufferPointer.ToBytePointer(ref source);
Buffers.BufferPointer.CopyFromBytes(ref sourceBytes,ref target,(int)length);
return 0;
}
// Encrypted clusters are decrypted whole into CacheBuffer once and reused while the same offset is
// read; a compressed descriptor in CachedBlock always has the top bit set, so it never equals an
// encrypted cluster offset.
if(context.Flags!=0){
int status;
if(clusterOffset!=context.CachedBlock){
status=DecryptSectorRun(context,clusterOffset,l1Index,l2Index);
if(status!=0)
return status;
context.CachedBlock=clusterOffset;
}
Buffers.BytePointer clusterBytes=Buffers.BufferPointer.ToBytePointer(ref context.CacheBuffer);
Buffers.BytePointer sourceBytes=Buffers.BytePointer.Add(ref clusterBytes,(int)offset);
Buffers.BufferPointer.CopyFromBytes(ref sourceBytes,ref target,(int)length);
return 0;
}
// Plain clusters are read straight from the file into target, with no caching.
if(TryReadBlock(context.Stream,(long)(clusterOffset+offset),length,target)==0)
return -202;
return 0;
}
public static int LoadKeyBlock(Buffers.Encryptor context,ulong descriptor)
{
// With Kind 12, the low 51 bits give the file offset, and bits 51 to 62, masked with
// ClusterSize-1, give the compressed length read into ScratchBuffer.
ulong fileOffset=descriptor&context.OffsetMask;
uint compressedLength=(uint)(descriptor>>(63-(int)context.Header.Kind)&(context.ClusterSize-1uL));
if(TryReadBlock(context.Stream,(long)fileOffset,compressedLength,context.ScratchBuffer)==0)
return -202;
Buffers.ByteArrayMemory inputMemory=context.ScratchBuffer.Storage as Buffers.ByteArrayMemory;
byte[] input=inputMemory.ToArray() as byte[];
context.Decompressor.NextIn=input;
context.Decompressor.NextInIndex=context.ScratchBuffer.Offset;
context.Decompressor.AvailIn=(int)compressedLength;
Buffers.ByteArrayMemory outputMemory=context.CacheBuffer.Storage as Buffers.ByteArrayMemory;
byte[] output=outputMemory.ToArray() as byte[];
context.Decompressor.NextOut=output;
context.Decompressor.NextOutIndex=context.CacheBuffer.Offset;
context.Decompressor.AvailOut=(int)context.ClusterSize;
// -12 is passed as the window setting, and Inflate is called once; a result of 1 or -5 is accepted
// only when exactly one full cluster was produced, and the inflater is ended on both of the paths
// that follow.
int result=context.Decompressor.InitializeInflate(-12);
if(result!=0)
return -202;
result=context.Decompressor.Inflate(4);
uint produced=(uint)context.ClusterSize-(uint)context.Decompressor.AvailOut;
if((result!=1&&result!=-5)||produced!=context.ClusterSize){
context.Decompressor.EndInflate();
return -202;
}
context.Decompressor.EndInflate();
context.CachedBlock=descriptor;
return 0;
}
public static int DecryptSectorRun(Buffers.Encryptor context,ulong clusterOffset,uint l1Index,uint l2Index)
{
ulong fileOffset=clusterOffset&context.OffsetMask;
if(TryReadBlock(context.Stream,(long)fileOffset,(uint)context.ClusterSize,context.ScratchBuffer)==0)
return -202;
// Each 512-byte sector gets its own IV from its absolute sector number in the image; e.g. l1Index
// 1 at 2 MiB per entry, l2Index 3 with 4096-byte clusters, and position 512 give
// (2097152+12288+512)/512 = 4121.
for(uint position=0;position<context.ClusterSize;position+=0x200){
byte[] iv=new byte[16];
ulong sectorNumber=(((ulong)l1Index*context.TableSize)+((ulong)l2Index*context.ClusterSize)+(ulong)position)/0x200uL;
// After WriteUInt64LittleEndian the bytes of the value go, low bits first, into IV bytes 0 to 7,
// and bytes 8 to 15 stay zero.
sectorNumber=WriteUInt64LittleEndian(sectorNumber);
iv[0x00]=GetUInt64Bits0To7(sectorNumber);
iv[0x01]=GetUInt64Bits8To15(sectorNumber);
iv[0x02]=GetUInt64Bits16To23(sectorNumber);
iv[0x03]=GetUInt64Bits24To31(sectorNumber);
iv[0x04]=GetUInt64Bits32To39(sectorNumber);
iv[0x05]=GetUInt64Bits40To47(sectorNumber);
iv[0x06]=GetUInt64Bits48To55(sectorNumber);
iv[0x07]=GetUInt64Bits56To63(sectorNumber);
for(int i=0x08;i<0x10;i++)
iv[i]=0x00;
context.Cipher.IV=iv;
// A new decryptor is created for every sector because the IV changes each time.
ICryptoTransform decryptor=context.Cipher.CreateDecryptor();
Buffers.ByteArrayMemory sourceMemory=context.ScratchBuffer.Storage as Buffers.ByteArrayMemory;
byte[] source=sourceMemory.ToArray() as byte[];
Buffers.ByteArrayMemory targetMemory=context.CacheBuffer.Storage as Buffers.ByteArrayMemory;
byte[] target=targetMemory.ToArray() as byte[];
decryptor.TransformBlock(source,context.ScratchBuffer.Offset+(int)position,0x210,
target,context.CacheBuffer.Offset+(int)position);
}
return 0;
}
public static void EncryptSectorRun(Buffers.BytePointer source,Buffers.BufferPointer target,RijndaelManaged cipher,
uint sectorSize,uint sectorCount,uint sectorNumber){
// Works like the decrypt path: sector number sectorNumber+index sets the IV, each sector is
// encrypted on its own, and both pointers advance by sectorSize.
for(uint index=0u;index<sectorCount;index++){
byte[] iv=new byte[16];
ulong number=(ulong)sectorNumber+index;
number=WriteUInt64LittleEndian(number);
iv[0x00]=GetUInt64Bits0To7(number);
iv[0x01]=GetUInt64Bits8To15(number);
iv[0x02]=GetUInt64Bits16To23(number);
iv[0x03]=GetUInt64Bits24To31(number);
iv[0x04]=GetUInt64Bits32To39(number);
iv[0x05]=GetUInt64Bits40To47(number);
iv[0x06]=GetUInt64Bits48To55(number);
iv[0x07]=GetUInt64Bits56To63(number);
for(int i=0x08;i<0x10;i++)
iv[i]=0x00;
cipher.IV=iv;
ICryptoTransform encryptor=cipher.CreateEncryptor();
Buffers.ByteArrayMemory sourceMemory=source.Buffer as Buffers.ByteArrayMemory;
byte[] sourceBytes=sourceMemory.ToArray() as byte[];
Buffers.ByteArrayMemory targetMemory=target.Storage as Buffers.ByteArrayMemory;
byte[] targetBytes=targetMemory.ToArray() as byte[];
encryptor.TransformBlock(sourceBytes,source.Offset,(int)sectorSize,
targetBytes,target.Offset);
source=Buffers.BytePointer.Add(ref source,(int)sectorSize);
target=Buffers.BufferPointer.Add(ref target,(int)sectorSize);
}
}
public static void SetImageLayout(Buffers.Encryptor context,uint heads,uint sectorsPerTrack)
{
// Only the layout changes; TotalSectors and SectorSize, which bound reads, stay as they were at
// open.
context.Geometry.Heads=heads;
context.Geometry.SectorsPerTrack=sectorsPerTrack;
}
public static Buffers.Splitter CreateFileContext()
{
return new Buffers.Splitter();
}
public static void CloseFileHandle(Buffers.Splitter context)
{
// Only the flat-image state is reset; CloseFileStream also closes the state's stream first.
ResetFlatImage(Buffers.FileState.Identity(context.State));
}
public static void CloseFileStream(Buffers.Splitter context)
{
FileStream stream=GetFlatStream(Buffers.FileState.Identity(context.State));
if(stream!=null)
CloseStream(stream);
CloseFileHandle(context);
}
public static int OpenFddImage(Buffers.Splitter context,Buffers.BytePointer path,byte mode)
{
FileStream stream=null;
Buffers.RecordView4 view=Buffers.RecordView4.Wrap(null);
Buffers.DiskGeometry2 geometry=default(Buffers.DiskGeometry2);
long fileLength=0;
int status;
do{
if(TryOpenFile(path,mode,ref stream)==0){
status=-201;break;
}
// A buffer of LargeRecord2 size receives the header, read from file offset 0.
view=Buffers.RecordView4.WrapBuffer(CreateBuffer(Buffers.LargeRecord2.RecordSize()));
Buffers.RecordView4 empty=Buffers.RecordView4.Wrap(null);
if(Buffers.RecordView4.AreEqual(view,empty)){
status=-205;break;
}
Buffers.BufferPointer header=Buffers.RecordView4.UnwrapBuffer(view);
if(TryReadBlock(stream,0L,Buffers.LargeRecord2.RecordSize(),header)==0){
status=-202;break;
}
Buffers.BytePointer signature=Buffers.BytePointer.FromString("T98FDDIMAGE.R0\0");
Buffers.BufferPointer headerName=view.TakeState().Header;
Buffers.BytePointer headerBytes=Buffers.BufferPointer.ToBytePointer(ref headerName);
// The first 15 bytes must match the signature literal including its trailing NUL, and Kind must be
// 2; otherwise -206 is returned.
if(Buffers.BytePointer.Compare(ref headerBytes,ref signature,0xf)!=0){
status=-206;break;
}
if(view.TakeState().Kind!=2){
status=-206;break;
}
if(TryGetLength(stream,ref fileLength)==0){
status=-204;break;
}
// Count is subtracted as the header length, and the remaining data length alone selects the
// geometry.
fileLength-=view.TakeState().Count;
// Each accepted size equals TotalSectors*SectorSize, which with two heads gives whole tracks per
// side; e.g. 655360 = 1280*512 gives 80 tracks of 8 sectors, and 1261568 = 1232*1024 gives 77
// tracks of 8. Any other size gives -206.
if(fileLength==655360){
geometry.TotalSectors=0x500;
geometry.SectorsPerTrack=8;
geometry.SectorSize=0x200;
}
else if(fileLength==737280){
geometry.TotalSectors=0x5a0;
geometry.SectorsPerTrack=9;
geometry.SectorSize=0x200;
}
else if(fileLength==1228800){
geometry.TotalSectors=0x960;
geometry.SectorsPerTrack=15;
geometry.SectorSize=0x200;
}
else if(fileLength==1261568){
geometry.TotalSectors=0x4d0;
geometry.SectorsPerTrack=8;
geometry.SectorSize=0x400;
}
else if(fileLength==1474560){
geometry.TotalSectors=0xb40;
geometry.SectorsPerTrack=18;
geometry.SectorSize=0x200;
}
else if(fileLength==2949120){
geometry.TotalSectors=0x1680;
geometry.SectorsPerTrack=36;
geometry.SectorSize=0x200;
}
else{
status=-206;break;
}
geometry.Heads=2;
// The stream, the header length and the geometry go to the flat state, and the stream is not
// closed here afterwards; the header view has served its purpose and is released.
AttachFlatStream(Buffers.FileState.Identity(context.State),stream,view.TakeState().Count,ref geometry);
ReleaseObject(view);
return 0;
}while(false);
// On failure the view and the stream opened here are released, and then CloseFileStream resets the
// context's own state.
Buffers.RecordView4 none=Buffers.RecordView4.Wrap(null);
if(Buffers.RecordView4.NotEqual(view,none))
ReleaseObject(view);
if(stream!=null)
CloseStream(stream);
CloseFileStream(context);
return status;
}
public static void GetFileGeometry(Buffers.Splitter context,ref Buffers.DiskGeometry2 geometry)
{
GetFlatGeometry(Buffers.FileState.Identity(context.State),ref geometry);
}
public static int ReadFileSectors(Buffers.Splitter context,long offset,uint length,Buffers.BufferPointer target)
{
// Reads go through the flat state set up by OpenFddImage.
return ReadFlatBlock(Buffers.FileState.Identity(context.State),offset,length,target);
}
public static Buffers.Joiner CreateFileCursor2()
{
return new Buffers.Joiner();
}
}
}
