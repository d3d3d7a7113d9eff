/*
 * Stand-in for the measuring engine "PtRunControl.dll". It is NOT the engine: it has no camera and
 * does no image processing. It keeps the state the managed callers (PtRunInstance, PtNameInstance,
 * Pt2DForm, ParamAccess) hand to it and answers from that state, so the programs can run here.
 *
 * What it keeps: reference-counted name lists; engine instances (one shared, any number of
 * others) with a message queue, an item tree with parameter tables and data, variables, a mode,
 * a measurement counter and a blank current picture; settings tables for PtParamControl.
 * A measurement reports, for every result item, the value stored in its parameter table.
 * The licence type it answers is always "TE"; only a test may set another one
 * (PtStandIn_SetLicenceType). PtStandIn_QueueMessage, also for tests only, queues a message and
 * tells how many name lists and elements are alive.
 *
 * Instruction-set files (LoadMPunkt, SaveMPunkt, LoadSub, SaveSub) are plain text of its own:
 *   # comment
 *   item <camera|filter|assignment|result|block|subroutine|display|comment> <name> <parent> [<filter kind>]
 *   param <row index> <value>          (a value of the item above, to the end of the line)
 * Relative file names are resolved against the project folder given by SetProjPath.
 */
#define _GNU_SOURCE
#include <ctype.h>
#include <limits.h>
#include <pthread.h>
#include <stdint.h>
#include <stdio.h>
#include <stdlib.h>
#include <string.h>
#include <sys/mman.h>

#define EXPORT __attribute__((visibility("default")))

#pragma pack(push, 1)
typedef struct { int32_t typ, param, flag; void *eMsg, *lMsg; } PtMessage;
typedef struct { int32_t sizeX, sizeY; double measureX, measureY; int32_t shrink, sizeChanged; } PtScreenInfo;
typedef struct { int32_t left, top, right, bottom; } PtRect;
typedef struct { int32_t sizeX, sizeY, incY; void *data; } InfoCurrentPicture;
/* one row of a parameter table, 44 bytes; the strings sit behind 32-bit addresses */
typedef struct {
    int32_t type, numberID, posX, posY, sizX, sizY;
    uint32_t label;
    int32_t dataOffset, fieldSize;
    uint32_t stringList, dependString;
} Entry;
#pragma pack(pop)

/* ------------------------------------------------------------------ name lists */

typedef struct NL NL;
typedef struct NE {
    int ref;
    struct NE *prev, *next;
    NL *owner;
    char *name, *text, *comment;
    int32_t param[4], attr;
    double user1, user2;
    void *raw;
} NE;
struct NL { int ref; NE *first, *last, *current; int32_t typ, count; };

static int liveHandles;   /* name lists and elements alive, for the tests */
static pthread_mutex_t lock = PTHREAD_RECURSIVE_MUTEX_INITIALIZER_NP;
#define LOCK pthread_mutex_lock(&lock)
#define UNLOCK pthread_mutex_unlock(&lock)

static char *dup(const char *s) { return strdup(s ? s : ""); }
static void set(char **dst, const char *s) { free(*dst); *dst = dup(s); }
static void copyOut(char *buf, int size, const char *s)
{
    if (buf && size > 0) snprintf(buf, (size_t)size, "%s", s ? s : "");
}

EXPORT NL *CreatePtNameList(void) { NL *l = calloc(1, sizeof *l); l->ref = 1; __atomic_add_fetch(&liveHandles, 1, __ATOMIC_SEQ_CST); return l; }
EXPORT void DuplicateNameList(NL *l) { if (l) l->ref++; }
EXPORT void DuplicateNameElement(NE *e) { if (e) e->ref++; }
EXPORT void ReleaseNameElement(NE *e)
{
    if (e && --e->ref == 0) { free(e->name); free(e->text); free(e->comment); free(e); __atomic_sub_fetch(&liveHandles, 1, __ATOMIC_SEQ_CST); }
}
static void unlinkElement(NL *l, NE *e)
{
    if (e->prev) e->prev->next = e->next; else l->first = e->next;
    if (e->next) e->next->prev = e->prev; else l->last = e->prev;
    if (l->current == e) l->current = NULL;
    e->prev = e->next = NULL;
    e->owner = NULL;
    l->count--;
}
EXPORT void Destroy(NL *l)
{
    while (l && l->first) { NE *e = l->first; unlinkElement(l, e); ReleaseNameElement(e); }
}
EXPORT void ReleaseNameList(NL *l) { if (l && --l->ref == 0) { Destroy(l); free(l); __atomic_sub_fetch(&liveHandles, 1, __ATOMIC_SEQ_CST); } }
EXPORT NE *CreateNewNameElement(NL *l, const char *name)
{
    NE *e = calloc(1, sizeof *e);
    (void)l;
    e->ref = 1;
    __atomic_add_fetch(&liveHandles, 1, __ATOMIC_SEQ_CST);
    e->name = dup(name); e->text = dup(""); e->comment = dup("");
    return e;
}
/* takes over the creation reference of e; inserts before `before`, or at the end */
EXPORT NE *Add(NL *l, NE *e, NE *before)
{
    if (!l || !e || e->owner) return NULL;
    if (before && before->owner == l) {
        e->next = before; e->prev = before->prev;
        if (before->prev) before->prev->next = e; else l->first = e;
        before->prev = e;
    } else {
        e->prev = l->last;
        if (l->last) l->last->next = e; else l->first = e;
        l->last = e;
    }
    e->owner = l;
    l->count++;
    return e;
}
/* unlinks e and returns a neighbour; the list's reference on e goes to the caller */
EXPORT NE *Subtract(NL *l, NE *e)
{
    if (!l || !e || e->owner != l) return NULL;
    NE *n = e->next ? e->next : e->prev;
    unlinkElement(l, e);
    return n;
}
EXPORT NE *First(NL *l) { return l ? l->first : NULL; }
EXPORT NE *Last(NL *l) { return l ? l->last : NULL; }
EXPORT NE *Get(NL *l, uint32_t index)
{
    NE *e = l ? l->first : NULL;
    while (e && index--) e = e->next;
    return e;
}
EXPORT NE *Current(NL *l) { return l ? l->current : NULL; }
EXPORT void SetCurrent(NL *l, NE *e) { if (l && e && e->owner == l) l->current = e; }
EXPORT int32_t Count(NL *l) { return l ? l->count : 0; }
EXPORT void SetTyp(NL *l, int32_t typ) { if (l) l->typ = typ; }
EXPORT int32_t GetTyp(NL *l) { return l ? l->typ : 0; }
EXPORT NE *Previous(NE *e) { return e ? e->prev : NULL; }
EXPORT NE *Next(NE *e) { return e ? e->next : NULL; }
EXPORT const char *GetName(NE *e) { return e ? e->name : NULL; }
EXPORT const char *GetString(NE *e) { return e ? e->text : NULL; }
EXPORT void SetString(NE *e, const char *s) { if (e) set(&e->text, s); }
EXPORT const char *GetComment(NE *e) { return e ? e->comment : NULL; }
EXPORT void SetComment(NE *e, const char *s) { if (e) set(&e->comment, s); }
EXPORT int32_t GetParam(NE *e, int32_t i) { return (e && i >= 0 && i < 4) ? e->param[i] : 0; }
EXPORT void SetParam(NE *e, int32_t val, int32_t i) { if (e && i >= 0 && i < 4) e->param[i] = val; }
EXPORT int32_t GetAttr(NE *e) { return e ? e->attr : 0; }
EXPORT void SetAttr(NE *e, int32_t v) { if (e) e->attr = v; }
EXPORT double GetUserVal1(NE *e) { return e ? e->user1 : 0.0; }
EXPORT void SetUserVal1(NE *e, double v) { if (e) e->user1 = v; }
EXPORT double GetUserVal2(NE *e) { return e ? e->user2 : 0.0; }
EXPORT void SetUserVal2(NE *e, double v) { if (e) e->user2 = v; }
EXPORT void *GetRawData(NE *e) { return e ? e->raw : NULL; }
EXPORT void SetRawData(NE *e, void *p) { if (e) e->raw = p; }
EXPORT void FillToolList(NL *l) { (void)l; /* the stand-in has no measuring tools */ }

static NE *append(NL *l, const char *name, const char *text, const char *comment, int32_t attr)
{
    NE *e = Add(l, CreateNewNameElement(l, name), NULL);
    set(&e->text, text);
    set(&e->comment, comment);
    e->attr = attr;
    return e;
}

/* ------------------------------------------------------------------ parameter tables */

/* row types: the numbers of ParamAccess.PtParamTableType */
enum { T_INT = 1, T_UINT = 2, T_DOUBLE = 3, T_STRING = 4, T_ENUM = 5, T_CHECK = 8,
       T_RESULTBOX = 11, T_STATIC = 12, T_TEXT = 15, T_NEWLINE = 17, T_END = 255 };
/* node types: the numbers of Pt2dClient.PtNodeTyp */
enum { N_NONE = 0, N_CAMERA = 2, N_FILTER = 3, N_ASSIGN = 4, N_RESULT = 5, N_BLOCK = 6, N_SUBR = 7,
       N_TOP_PP = 9, N_TOP_SUBR = 10, N_DISPLAY = 12, N_COMMENT = 13 };

typedef struct { int32_t type, id; const char *label; int32_t size; const char *list, *depend, *init; } RowDef;
typedef struct { const RowDef *rows; int count; Entry *table; int32_t dataSize; } TableDef;

static const RowDef cameraRows[] = {
    { T_ENUM, 1, "shutter :", 4, "fast,normal,slow", "", "1" },
    { T_DOUBLE, 2, "exposure :", 8, "0.1...100 ms", "", "10" } };
static const RowDef filterRows[] = {
    { T_STRING, 1, "filter :", 64, "", "", "" },
    { T_CHECK, 2, "use threshold", 4, "", "3,4", "1" },
    { T_DOUBLE, 3, "threshold :", 8, "0...255", "", "128" },
    { T_INT, 4, "size :", 4, "1...15", "", "3" } };
static const RowDef assignRows[] = {
    { T_STATIC, 1, "variable :", 64, "", "", "" },
    { T_NEWLINE, 0, "", 0, "", "", "" },
    { T_RESULTBOX, 2, "expression :", 128, "", "", "" } };
static const RowDef resultRows[] = {
    { T_DOUBLE, 1, "value :", 8, "-1000000...1000000", "", "0" },
    { T_ENUM, 2, "colour :", 4, "black=0,blue=1,green=2,red=C", "", "2" },
    { T_INT, 3, "font size :", 4, "8...32", "", "14" },
    { T_STRING, 4, "comment :", 64, "", "", "" } };
static const RowDef displayRows[] = { { T_STRING, 1, "text :", 64, "", "", "" } };
static const RowDef commentRows[] = { { T_STRING, 1, "comment", 128, "", "", "" } };
static const RowDef settingsRows[] = {
    { T_TEXT, 0, "general settings", 0, "", "", "" },
    { T_STRING, 1, "station :", 64, "", "", "station 1" },
    { T_INT, 2, "timeout :", 4, "0...10000 ms", "", "1000" },
    { T_CHECK, 3, "log results", 4, "", "4", "0" },
    { T_STRING, 4, "log folder :", 128, "", "", "log" } };

#define ROWS(r) { r, (int)(sizeof r / sizeof r[0]), NULL, 0 }
static TableDef nodeTables[16] = {
    [N_CAMERA] = ROWS(cameraRows), [N_FILTER] = ROWS(filterRows), [N_ASSIGN] = ROWS(assignRows),
    [N_RESULT] = ROWS(resultRows), [N_DISPLAY] = ROWS(displayRows), [N_COMMENT] = ROWS(commentRows) };
static TableDef settingsTable = ROWS(settingsRows);
static TableDef emptyTable = { NULL, 0, NULL, 0 };

/* memory below 4 GB, because the managed side reads the string addresses as 32-bit words */
static char *lowArena, *lowNext;
static void *lowAlloc(size_t size)
{
    if (!lowArena) {
        const size_t arena = 1 << 20;
        for (uintptr_t hint = 0x10000000; hint < 0xF0000000 && !lowArena; hint += 0x10000000) {
            void *p = mmap((void *)hint, arena, PROT_READ | PROT_WRITE, MAP_PRIVATE | MAP_ANONYMOUS, -1, 0);
            if (p == MAP_FAILED) continue;
            if ((uintptr_t)p + arena <= 0xFFFFFFFFu) lowArena = lowNext = p;
            else munmap(p, arena);
        }
        if (!lowArena) { fprintf(stderr, "PtRunControl stand-in: no memory below 4 GB\n"); abort(); }
    }
    void *p = lowNext;
    lowNext += (size + 7) & ~(size_t)7;
    return p;
}
static uint32_t lowString(const char *s)
{
    char *p = lowAlloc(strlen(s) + 1);
    strcpy(p, s);
    return (uint32_t)(uintptr_t)p;
}
static TableDef *tableOf(TableDef *t)
{
    if (!t->table) {
        t->table = lowAlloc(sizeof(Entry) * (size_t)(t->count + 1));
        int32_t offset = 0;
        for (int i = 0; i < t->count; i++) {
            const RowDef *r = &t->rows[i];
            Entry *e = &t->table[i];
            e->type = r->type; e->numberID = r->id;
            e->posX = e->posY = e->sizX = e->sizY = -1;
            e->label = lowString(r->label);
            e->dataOffset = offset; e->fieldSize = r->size;
            e->stringList = lowString(r->list);
            e->dependString = lowString(r->depend);
            offset += r->size;
        }
        t->table[t->count].type = T_END;
        t->dataSize = offset;
    }
    return t;
}
static TableDef *tableOfNode(int32_t type)
{
    return tableOf(type >= 0 && type < 16 && nodeTables[type].rows ? &nodeTables[type] : &emptyTable);
}

/* reads or writes one row of a table's data as text */
static void setRow(TableDef *t, unsigned char *data, int row, const char *value)
{
    if (row < 0 || row >= t->count) return;
    const Entry *e = &t->table[row];
    unsigned char *p = data + e->dataOffset;
    switch (e->type) {
    case T_INT: case T_ENUM: case T_CHECK: { int32_t v = (int32_t)strtol(value, NULL, 10); memcpy(p, &v, 4); break; }
    case T_UINT: { uint32_t v = (uint32_t)strtoul(value, NULL, 10); memcpy(p, &v, 4); break; }
    case T_DOUBLE: { double v = strtod(value, NULL); memcpy(p, &v, 8); break; }
    default: if (e->fieldSize > 0) snprintf((char *)p, (size_t)e->fieldSize, "%s", value); break;
    }
}
static void getRow(TableDef *t, const unsigned char *data, int row, char *out, size_t size)
{
    const Entry *e = &t->table[row];
    const unsigned char *p = data + e->dataOffset;
    int32_t i; uint32_t u; double d;
    out[0] = 0;
    switch (e->type) {
    case T_INT: case T_ENUM: case T_CHECK: memcpy(&i, p, 4); snprintf(out, size, "%d", i); break;
    case T_UINT: memcpy(&u, p, 4); snprintf(out, size, "%u", u); break;
    case T_DOUBLE: memcpy(&d, p, 8); snprintf(out, size, "%.17g", d); break;
    default: if (e->fieldSize > 0) snprintf(out, size, "%.*s", e->fieldSize, (const char *)p); break;
    }
}
static unsigned char *newData(TableDef *t)
{
    unsigned char *data = calloc(1, (size_t)t->dataSize + 1);
    for (int i = 0; i < t->count; i++) setRow(t, data, i, t->rows[i].init);
    return data;
}

/* ------------------------------------------------------------------ engine instances */

typedef struct Item {
    char *name, *parent, *kind;
    int32_t type;
    unsigned char *data;
    struct Item *next;
} Item;
typedef struct Var { char *name, *text; int isString, owner; double value; struct Var *next; } Var;
typedef struct Msg { PtMessage m; struct Msg *next; } Msg;

#define PIC_X 640
#define PIC_Y 480
#define THUMB_X 64
#define THUMB_Y 48
#define MAX_STORED 16
#define BLANK 0xFFFFFFFFu

typedef struct RC {
    int ref;
    char *project, *ppPath;
    Msg *head, *tail;
    Item *items, *clipboard;
    Var *vars;
    int32_t mode, counter, shrink, sizeChanged, language;
    uint32_t picture[PIC_X * PIC_Y];
    uint32_t *stored[MAX_STORED], *thumbs[MAX_STORED];
    int storedCount;
    struct RC *nextInstance;
} RC;

enum { MSG_NONE, MSG_STATUS, MSG_DEVICE, MSG_APPL_MODE, MSG_WIN_SIZE, MSG_SPLIT_SIZE, MSG_QUIT,
       MSG_DATA_CHANGED, MSG_SELECT_ITEM, MSG_SNAP, MSG_TIME_STAMP, MSG_CLOSE_ALL_RES_WIN,
       MSG_RESULTS, MSG_PP_CHANGED, MSG_A_HWND };

static char nextProject[PATH_MAX] = ".";
static RC *sharedInstance, *instances;
static char licenceType[64] = "TE";

/* hands the caller one reference on text element and list */
static void queue(RC *rc, int32_t typ, int32_t param, int32_t flag, const char *text, NL *list)
{
    Msg *m = calloc(1, sizeof *m);
    m->m.typ = typ; m->m.param = param; m->m.flag = flag; m->m.lMsg = list;
    if (text) { NE *e = CreateNewNameElement(NULL, ""); set(&e->text, text); m->m.eMsg = e; }
    if (rc->tail) rc->tail->next = m; else rc->head = m;
    rc->tail = m;
}

/* a relative path is resolved when a file is opened, against the working directory then */
EXPORT void SetProjPath(const char *path)
{
    snprintf(nextProject, sizeof nextProject, "%s", path ? path : ".");
    for (char *p = nextProject; *p; p++) if (*p == '\\') *p = '/';
}

static void addItem(RC *rc, Item *after, const char *name, const char *parent, const char *kind, int32_t type);

static RC *createInstance(void)
{
    RC *rc = calloc(1, sizeof *rc);
    rc->ref = 1;
    rc->project = dup(nextProject);
    rc->ppPath = dup("");
    rc->shrink = 1;
    rc->sizeChanged = 1;
    for (int i = 0; i < PIC_X * PIC_Y; i++) rc->picture[i] = BLANK;
    addItem(rc, NULL, "PtSubroutines", "", "", N_TOP_SUBR);
    addItem(rc, NULL, "PtTopInstructions", "", "", N_TOP_PP);
    rc->nextInstance = instances;
    instances = rc;
    queue(rc, MSG_STATUS, 0, 0, "PtRunControl stand-in 1.0", NULL);
    queue(rc, MSG_DEVICE, 0, 0, "stand-in camera", NULL);
    return rc;
}
EXPORT RC *_ICreateRunControl(void)
{
    LOCK;
    if (sharedInstance) sharedInstance->ref++;
    else sharedInstance = createInstance();
    RC *rc = sharedInstance;
    UNLOCK;
    return rc;
}
EXPORT RC *_ICreateMultiRunControl(void) { LOCK; RC *rc = createInstance(); UNLOCK; return rc; }
EXPORT void DuplicateRunControl(RC *rc) { LOCK; if (rc) rc->ref++; UNLOCK; }

static void freeItems(Item *it)
{
    while (it) { Item *n = it->next; free(it->name); free(it->parent); free(it->kind); free(it->data); free(it); it = n; }
}
EXPORT void ReleaseRunControl(RC *rc)
{
    LOCK;
    if (rc && --rc->ref == 0) {
        for (RC **p = &instances; *p; p = &(*p)->nextInstance)
            if (*p == rc) { *p = rc->nextInstance; break; }
        if (sharedInstance == rc) sharedInstance = NULL;
        while (rc->head) {
            Msg *m = rc->head; rc->head = m->next;
            ReleaseNameElement(m->m.eMsg); ReleaseNameList(m->m.lMsg); free(m);
        }
        freeItems(rc->items); freeItems(rc->clipboard);
        while (rc->vars) { Var *v = rc->vars; rc->vars = v->next; free(v->name); free(v->text); free(v); }
        for (int i = 0; i < rc->storedCount; i++) { free(rc->stored[i]); free(rc->thumbs[i]); }
        free(rc->project); free(rc->ppPath); free(rc);
    }
    UNLOCK;
}

EXPORT void GetMsg(RC *rc, PtMessage *msg)
{
    LOCK;
    Msg *m = rc ? rc->head : NULL;
    if (m) {
        rc->head = m->next;
        if (!rc->head) rc->tail = NULL;
        *msg = m->m;
        free(m);
    } else {
        memset(msg, 0, sizeof *msg);
    }
    UNLOCK;
}

/* ------------------------------------------------------------------ item tree */

static Item *findItem(Item *list, const char *name)
{
    for (Item *it = list; it; it = it->next) if (name && !strcmp(it->name, name)) return it;
    return NULL;
}
static int isBelow(Item *list, Item *it, Item *ancestor)
{
    for (Item *p = findItem(list, it->parent); p; p = findItem(list, p->parent))
        if (p == ancestor) return 1;
    return 0;
}
/* the last item of the subtree that starts at it */
static Item *subtreeEnd(Item *list, Item *it)
{
    Item *end = it;
    while (end->next && isBelow(list, end->next, it)) end = end->next;
    return end;
}
static Item *newItemRecord(const char *name, const char *parent, const char *kind, int32_t type)
{
    Item *it = calloc(1, sizeof *it);
    it->name = dup(name); it->parent = dup(parent); it->kind = dup(kind);
    it->type = type;
    it->data = newData(tableOfNode(type));
    if (type == N_ASSIGN) setRow(tableOfNode(type), it->data, 0, name);
    return it;
}
/* inserts after `after`, or at the front */
static void addItem(RC *rc, Item *after, const char *name, const char *parent, const char *kind, int32_t type)
{
    Item *it = newItemRecord(name, parent, kind, type);
    Item **slot = after ? &after->next : &rc->items;
    it->next = *slot;
    *slot = it;
}
/* adds under parent, before the child `before` or as its last child; 1 when done */
static int insertItem(RC *rc, int32_t type, const char *name, const char *parent, const char *before, const char *kind)
{
    Item *p = findItem(rc->items, parent);
    if (!p || !name || !*name || findItem(rc->items, name)) return 0;
    Item *b = findItem(rc->items, before);
    Item *after = subtreeEnd(rc->items, p);
    if (b && !strcmp(b->parent, p->name)) {
        after = NULL;
        for (Item *it = rc->items; it && it != b; it = it->next) after = it;
    }
    addItem(rc, after, name, parent, kind, type);
    return 1;
}
/* unlinks the subtree of it and returns it as its own list */
static Item *detach(RC *rc, Item *it)
{
    Item *end = subtreeEnd(rc->items, it);
    Item **slot = &rc->items;
    while (*slot != it) slot = &(*slot)->next;
    *slot = end->next;
    end->next = NULL;
    return it;
}

EXPORT int32_t GetTypOfItem(RC *rc, const char *name)
{
    Item *it = rc ? findItem(rc->items, name) : NULL;
    return it ? it->type : N_NONE;
}
EXPORT int32_t NewItem(RC *rc, int32_t type, const char *name, const char *parent)
{
    LOCK;
    int done = rc ? insertItem(rc, type, name, parent, NULL, "") : 0;
    UNLOCK;
    return done;
}
EXPORT int32_t CutItem(RC *rc, const char *name, int32_t toClipboard)
{
    LOCK;
    Item *it = rc ? findItem(rc->items, name) : NULL;
    int done = it && it->type != N_TOP_PP && it->type != N_TOP_SUBR;
    if (done) {
        it = detach(rc, it);
        if (toClipboard) { freeItems(rc->clipboard); rc->clipboard = it; }
        else freeItems(it);
    }
    UNLOCK;
    return done;
}
EXPORT int32_t CopyItem(RC *rc, const char *name)
{
    Item *it = rc ? findItem(rc->items, name) : NULL;
    if (!it) return 0;
    Item *end = subtreeEnd(rc->items, it), *copy = NULL, **tail = &copy;
    for (Item *s = it;; s = s->next) {
        Item *c = newItemRecord(s->name, s->parent, s->kind, s->type);
        memcpy(c->data, s->data, (size_t)tableOfNode(s->type)->dataSize);
        *tail = c; tail = &c->next;
        if (s == end) break;
    }
    freeItems(rc->clipboard);
    rc->clipboard = copy;
    return 1;
}
/* pastes the clipboard under parent `name`, before `before`, each name as prefix+name+suffix */
EXPORT int32_t PasteItem(RC *rc, const char *name, const char *before, const char *prefix, const char *suffix)
{
    if (!rc || !rc->clipboard || !findItem(rc->items, name)) return 0;
    char full[512], parent[512];
    for (Item *c = rc->clipboard; c; c = c->next) {
        snprintf(full, sizeof full, "%s%s%s", prefix ? prefix : "", c->name, suffix ? suffix : "");
        if (c == rc->clipboard) snprintf(parent, sizeof parent, "%s", name);
        else snprintf(parent, sizeof parent, "%s%s%s", prefix ? prefix : "", c->parent, suffix ? suffix : "");
        if (!insertItem(rc, c->type, full, parent, c == rc->clipboard ? before : NULL, c->kind)) return 0;
        memcpy(findItem(rc->items, full)->data, c->data, (size_t)tableOfNode(c->type)->dataSize);
    }
    return 1;
}
EXPORT int32_t RenameItem(RC *rc, const char *name, const char *newName)
{
    Item *it = rc ? findItem(rc->items, name) : NULL;
    if (!it || !newName || !*newName || findItem(rc->items, newName)) return 0;
    for (Item *c = rc->items; c; c = c->next) if (!strcmp(c->parent, name)) set(&c->parent, newName);
    set(&it->name, newName);
    return 1;
}
EXPORT int32_t GetClipboardNameID(RC *rc, char *buf, int32_t size)
{
    copyOut(buf, size, rc && rc->clipboard ? rc->clipboard->name : "");
    return rc && rc->clipboard ? 1 : 0;
}
/* removes every item but the top nodes and, when asked, the cameras */
static void clearItems(RC *rc, int keepCameras)
{
    LOCK;
    Item **slot = &rc->items;
    while (*slot) {
        Item *it = *slot;
        if (it->type == N_TOP_PP || it->type == N_TOP_SUBR || (keepCameras && it->type == N_CAMERA)) slot = &it->next;
        else { *slot = it->next; it->next = NULL; freeItems(it); }
    }
    UNLOCK;
}
EXPORT void SetMpToEmpty(RC *rc) { if (rc) clearItems(rc, 1); }
EXPORT void GetListOf(RC *rc, int32_t listTyp, NL *list)
{
    if (!rc || !list) return;
    LOCK;
    if (listTyp == 0)
        for (Item *it = rc->items; it; it = it->next) append(list, it->name, it->parent, it->kind, it->type);
    else if (listTyp == 3)
        for (Var *v = rc->vars; v; v = v->next) append(list, v->name, "", "", v->isString);
    UNLOCK;
}

/* ------------------------------------------------------------------ instruction-set files */

static const char *typeWords[16] = { [N_CAMERA] = "camera", [N_FILTER] = "filter", [N_ASSIGN] = "assignment",
    [N_RESULT] = "result", [N_BLOCK] = "block", [N_SUBR] = "subroutine", [N_DISPLAY] = "display",
    [N_COMMENT] = "comment" };

static FILE *openFile(RC *rc, const char *file, const char *mode)
{
    char path[PATH_MAX];
    if (!file) return NULL;
    if (file[0] == '/' || file[0] == '\\') snprintf(path, sizeof path, "%s", file);
    else snprintf(path, sizeof path, "%s/%s", rc->project, file);
    for (char *p = path; *p; p++) if (*p == '\\') *p = '/';
    return fopen(path, mode);
}
static int readItems(RC *rc, const char *file)
{
    FILE *f = openFile(rc, file, "r");
    if (!f) return 0;
    char line[1024], word[64], name[256], parent[256], kind[256];
    Item *last = NULL;
    while (fgets(line, sizeof line, f)) {
        line[strcspn(line, "\r\n")] = 0;
        int row, at = 0;
        kind[0] = 0;
        if (sscanf(line, " item %63s %255s %255s %255s", word, name, parent, kind) >= 3) {
            int32_t type = N_NONE;
            for (int t = 0; t < 16; t++) if (typeWords[t] && !strcmp(typeWords[t], word)) type = t;
            last = type != N_NONE && insertItem(rc, type, name, parent, NULL, kind) ? findItem(rc->items, name) : NULL;
        } else if (last && sscanf(line, " param %d %n", &row, &at) == 1 && at > 0) {
            setRow(tableOfNode(last->type), last->data, row, line + at);
        }
    }
    fclose(f);
    return 1;
}
static void writeItems(FILE *f, Item *from, Item *to)
{
    char value[512];
    for (Item *it = from; it; it = it->next) {
        if (it->type < 16 && typeWords[it->type]) {
            fprintf(f, "item %s %s %s%s%s\n", typeWords[it->type], it->name, it->parent, *it->kind ? " " : "", it->kind);
            TableDef *t = tableOfNode(it->type);
            for (int i = 0; i < t->count; i++) {
                if (t->table[i].fieldSize == 0) continue;
                getRow(t, it->data, i, value, sizeof value);
                fprintf(f, "param %d %s\n", i, value);
            }
        }
        if (it == to) break;
    }
}
EXPORT void LoadMPunkt(RC *rc, const char *file)
{
    if (!rc) return;
    LOCK;
    clearItems(rc, 0);
    readItems(rc, file);
    set(&rc->ppPath, file);
    queue(rc, MSG_PP_CHANGED, 0, 0, file, NULL);
    UNLOCK;
}
EXPORT void SaveMPunkt(RC *rc, const char *file)
{
    FILE *f = rc ? openFile(rc, file, "w") : NULL;
    if (!f) return;
    fprintf(f, "# instruction set written by the PtRunControl stand-in\n");
    writeItems(f, rc->items, NULL);
    fclose(f);
}
EXPORT int32_t LoadSub(RC *rc, const char *file)
{
    LOCK;
    int done = rc ? readItems(rc, file) : 0;
    UNLOCK;
    return done;
}
EXPORT void SaveSub(RC *rc, const char *file, const char *subName)
{
    Item *it = rc ? findItem(rc->items, subName) : NULL;
    FILE *f = it ? openFile(rc, file, "w") : NULL;
    if (!f) return;
    writeItems(f, it, subtreeEnd(rc->items, it));
    fclose(f);
}

/* ------------------------------------------------------------------ item contents */

EXPORT int32_t GetContentSizeOfItem(RC *rc, const char *name)
{
    Item *it = rc ? findItem(rc->items, name) : NULL;
    return it ? tableOfNode(it->type)->dataSize : 0;
}
EXPORT Entry *GetParameterTable(RC *rc, const char *name)
{
    Item *it = rc ? findItem(rc->items, name) : NULL;
    return it ? tableOfNode(it->type)->table : NULL;
}
EXPORT int32_t GetContentOfItem(RC *rc, const char *name, char *buf, uint32_t size)
{
    Item *it = rc ? findItem(rc->items, name) : NULL;
    if (!it || !buf) return 0;
    uint32_t n = (uint32_t)tableOfNode(it->type)->dataSize;
    if (n > size) n = size;
    memcpy(buf, it->data, n);
    return (int32_t)n;
}
EXPORT int32_t SetContentOfItem(RC *rc, const char *name, const char *buf, uint32_t size, int32_t riseEvent, int32_t setDataFlag)
{
    (void)riseEvent; (void)setDataFlag;
    LOCK;
    Item *it = rc ? findItem(rc->items, name) : NULL;
    if (it && buf) {
        uint32_t n = (uint32_t)tableOfNode(it->type)->dataSize;
        memcpy(it->data, buf, n < size ? n : size);
    }
    UNLOCK;
    return it ? 1 : 0;
}
EXPORT void GetGlobalContent(RC *rc, void *content, uint32_t size) { (void)rc; if (content) memset(content, 0, size); }

/* what PtRcParamControl calls besides the item contents */
EXPORT void PtRc_DeleteLibraries(RC *rc) { (void)rc; /* the stand-in loads no libraries */ }

/* ------------------------------------------------------------------ variables */

static Var *findVar(RC *rc, const char *name)
{
    for (Var *v = rc->vars; v; v = v->next) if (name && !strcmp(v->name, name)) return v;
    return NULL;
}
static Var *makeVar(RC *rc, const char *name)
{
    Var *v = findVar(rc, name);
    if (!v) {
        v = calloc(1, sizeof *v);
        v->name = dup(name); v->text = dup("");
        v->next = rc->vars; rc->vars = v;
    }
    return v;
}
static void varText(Var *v, char *buf, int size)
{
    if (v->isString) copyOut(buf, size, v->text);
    else snprintf(buf, (size_t)size, "%g", v->value);
}
EXPORT void SetVariable(RC *rc, const char *name, double value)
{
    if (!rc || !name) return;
    LOCK;
    Var *v = makeVar(rc, name);
    v->isString = 0; v->value = value;
    UNLOCK;
}
EXPORT void SetVariableAsString(RC *rc, const char *name, const char *text)
{
    if (!rc || !name) return;
    LOCK;
    Var *v = makeVar(rc, name);
    v->isString = 1; set(&v->text, text);
    UNLOCK;
}
EXPORT void GetVariable(RC *rc, const char *name, double *value)
{
    LOCK;
    Var *v = rc ? findVar(rc, name) : NULL;
    if (v && value) *value = v->isString ? strtod(v->text, NULL) : v->value;
    UNLOCK;
}
EXPORT void GetVariableAsString(RC *rc, const char *name, char *buf, int32_t size)
{
    LOCK;
    Var *v = rc ? findVar(rc, name) : NULL;
    if (v) varText(v, buf, size); else copyOut(buf, size, "");
    UNLOCK;
}
EXPORT int32_t DefineVariable(RC *rc, const char *name)
{
    if (!rc || !name || findVar(rc, name)) return 0;
    makeVar(rc, name)->owner = 1;
    return 1;
}
EXPORT void EreaseVariable(RC *rc, const char *name)
{
    for (Var **p = rc ? &rc->vars : NULL; p && *p; p = &(*p)->next)
        if (!strcmp((*p)->name, name)) { Var *v = *p; *p = v->next; free(v->name); free(v->text); free(v); return; }
}
EXPORT int32_t GetVariableOwnerFlag(RC *rc, const char *name)
{
    Var *v = rc ? findVar(rc, name) : NULL;
    return v ? v->owner : -1;
}
/* the value of a number or a variable name; an error text otherwise */
EXPORT void TermToInfo(RC *rc, const char *term, int32_t parse, char *buf, int32_t size, int32_t indexCount, int32_t drawData)
{
    (void)parse; (void)indexCount; (void)drawData;
    char t[256], *end;
    snprintf(t, sizeof t, "%s", term ? term : "");
    char *s = t;
    while (isspace((unsigned char)*s)) s++;
    for (end = s + strlen(s); end > s && isspace((unsigned char)end[-1]);) *--end = 0;
    LOCK;
    double d = strtod(s, &end);
    Var *v = rc ? findVar(rc, s) : NULL;
    if (*s && !*end) snprintf(buf, (size_t)size, "%g", d);
    else if (v) varText(v, buf, size);
    else snprintf(buf, (size_t)size, "error: unknown term \"%s\"", s);
    UNLOCK;
}

/* ------------------------------------------------------------------ modes and measuring */

EXPORT void SetMode(RC *rc, int32_t mode)
{
    if (!rc) return;
    LOCK;
    rc->mode = mode;
    queue(rc, MSG_APPL_MODE, mode, 0, NULL, NULL);
    UNLOCK;
}
/* one element per result item, in tree order, then the summary */
EXPORT void SingleMeasurement(RC *rc)
{
    if (!rc) return;
    LOCK;
    rc->counter++;
    NL *list = CreatePtNameList();
    TableDef *t = tableOfNode(N_RESULT);
    char text[64];
    for (Item *it = rc->items; it; it = it->next) {
        if (it->type != N_RESULT) continue;
        double value; int32_t colour, font;
        memcpy(&value, it->data + t->table[0].dataOffset, 8);
        memcpy(&colour, it->data + t->table[1].dataOffset, 4);
        memcpy(&font, it->data + t->table[2].dataOffset, 4);
        snprintf(text, sizeof text, "%.3f", value);
        NE *e = append(list, it->name, text, (const char *)it->data + t->table[3].dataOffset, 0);
        e->param[0] = colour;
        e->param[2] = font;
        e->user1 = value;
    }
    append(list, "summary", rc->ppPath, "", 0)->param[0] = rc->counter;
    queue(rc, MSG_RESULTS, 0, 0, NULL, list);
    queue(rc, MSG_APPL_MODE, rc->mode, 0, NULL, NULL);
    UNLOCK;
}
EXPORT void ShutDownSystem(void)
{
    LOCK;
    for (RC *rc = instances; rc; rc = rc->nextInstance) queue(rc, MSG_QUIT, 0, 0, NULL, NULL);
    UNLOCK;
}
EXPORT int32_t GetResult(RC *rc, const char *name) { return rc && findItem(rc->items, name) ? 0 : -1; }

/* ------------------------------------------------------------------ pictures and screen */

EXPORT void GetCurrentPictureInfo(RC *rc, InfoCurrentPicture *info)
{
    if (!rc || !info) return;
    info->sizeX = PIC_X; info->sizeY = PIC_Y; info->incY = PIC_X * 4;
    info->data = rc->picture;
}
EXPORT void GetScreenInfo(RC *rc, PtScreenInfo *info, int32_t reason)
{
    (void)reason;
    if (!rc || !info) return;
    info->sizeX = PIC_X; info->sizeY = PIC_Y;
    info->measureX = info->measureY = 1.0;
    info->shrink = rc->shrink;
    info->sizeChanged = rc->sizeChanged;
    rc->sizeChanged = 0;
}
EXPORT void SetShrink(RC *rc, int32_t shrink)
{
    if (rc && shrink > 0 && shrink != rc->shrink) { rc->shrink = shrink; rc->sizeChanged = 1; }
}
EXPORT void StoreNext(RC *rc)
{
    if (!rc || rc->storedCount == MAX_STORED) return;
    uint32_t *copy = malloc(sizeof rc->picture), *thumb = malloc(THUMB_X * THUMB_Y * 4);
    memcpy(copy, rc->picture, sizeof rc->picture);
    for (int y = 0; y < THUMB_Y; y++)
        for (int x = 0; x < THUMB_X; x++)
            thumb[y * THUMB_X + x] = copy[(y * PIC_Y / THUMB_Y) * PIC_X + x * PIC_X / THUMB_X];
    rc->stored[rc->storedCount] = copy;
    rc->thumbs[rc->storedCount++] = thumb;
}
EXPORT void FillSelectList(RC *rc, NL *list)
{
    char name[32];
    for (int i = 0; rc && list && i < rc->storedCount; i++) {
        snprintf(name, sizeof name, "picture %d", i + 1);
        NE *e = append(list, name, "", "", i);
        e->raw = rc->thumbs[i];
        e->param[1] = THUMB_X;
        e->param[2] = THUMB_Y;
    }
}
EXPORT void Select(RC *rc, NL *list, int32_t item)
{
    NE *e = Get(list, (uint32_t)item);
    if (rc && e && e->attr >= 0 && e->attr < rc->storedCount)
        memcpy(rc->picture, rc->stored[e->attr], sizeof rc->picture);
}
EXPORT int32_t UseStored(RC *rc) { return rc && rc->storedCount > 0 ? 1 : 0; }

/* ------------------------------------------------------------------ licence and settings */

EXPORT void ReadRegistryString(const char *key, char *buf, int32_t size)
{
    LOCK;
    copyOut(buf, size, key && !strcmp(key, "lizenzType") ? licenceType : "");
    UNLOCK;
}
EXPORT void SetLanguageCode(RC *rc, int32_t code) { if (rc) rc->language = code; }
EXPORT int32_t GetInstructionLanguage(RC *rc) { return rc ? rc->language : 0; }

/* test-only entry points: no program calls them */
EXPORT void PtStandIn_SetLicenceType(const char *type)
{
    LOCK;
    snprintf(licenceType, sizeof licenceType, "%s", type ? type : "");
    UNLOCK;
}
/* queues a message, with a text element when text is given; returns the number of name lists
 * and elements that were alive before */
EXPORT int32_t PtStandIn_QueueMessage(RC *rc, int32_t typ, int32_t param, const char *text)
{
    LOCK;
    int32_t live = liveHandles;
    if (rc) queue(rc, typ, param, 0, text, NULL);
    UNLOCK;
    return live;
}

/* settings tables behind ParamAccess.Module1 (PtParamControl): one table, "general", with a
 * committed copy of its data and a working copy that the Get/Set calls use until Update */
typedef struct { unsigned char *committed, *working; int selected; } ParamControl;

EXPORT ParamControl *PtPc_CreateByType(int32_t iniFileType)
{
    (void)iniFileType;
    ParamControl *pc = calloc(1, sizeof *pc);
    TableDef *t = tableOf(&settingsTable);
    pc->committed = newData(t);
    pc->working = calloc(1, (size_t)t->dataSize + 1);
    return pc;
}
EXPORT ParamControl *PtPc_CreateByFolder(const char *folder, int32_t openLibrary)
{
    (void)folder; (void)openLibrary;
    return PtPc_CreateByType(0);
}
EXPORT void PtPc_Release(ParamControl *pc)
{
    if (pc) { free(pc->committed); free(pc->working); free(pc); }
}
/* selects a table by name; returns its rows and their count, or NULL */
EXPORT Entry *PtPc_SelectItem(ParamControl *pc, const char *name, int32_t *count)
{
    TableDef *t = tableOf(&settingsTable);
    pc->selected = name && !strcmp(name, "general");
    *count = pc->selected ? t->count : 0;
    if (!pc->selected) return NULL;
    memcpy(pc->working, pc->committed, (size_t)t->dataSize);
    return t->table;
}
/* the address of a row's field in the working copy, when it holds at least `need` bytes */
static unsigned char *field(ParamControl *pc, int32_t row, int32_t need)
{
    TableDef *t = &settingsTable;
    if (!pc || !pc->selected || row < 0 || row >= t->count || t->table[row].fieldSize < need) return NULL;
    return pc->working + t->table[row].dataOffset;
}
EXPORT int32_t PtPc_GetValueInt(ParamControl *pc, int32_t row)
{
    int32_t v = 0; unsigned char *p = field(pc, row, 4);
    if (p) memcpy(&v, p, 4);
    return v;
}
EXPORT double PtPc_GetValueDouble(ParamControl *pc, int32_t row)
{
    double v = 0; unsigned char *p = field(pc, row, 8);
    if (p) memcpy(&v, p, 8);
    return v;
}
EXPORT const char *PtPc_GetValueString(ParamControl *pc, int32_t row)
{
    unsigned char *p = field(pc, row, 1);
    return p ? (const char *)p : "";
}
EXPORT void PtPc_SetValueInt(ParamControl *pc, int32_t row, int32_t v)
{
    unsigned char *p = field(pc, row, 4);
    if (p) memcpy(p, &v, 4);
}
EXPORT void PtPc_SetValueDouble(ParamControl *pc, int32_t row, double v)
{
    unsigned char *p = field(pc, row, 8);
    if (p) memcpy(p, &v, 8);
}
EXPORT void PtPc_SetValueString(ParamControl *pc, int32_t row, const char *s)
{
    unsigned char *p = field(pc, row, 1);
    if (p && s && (int32_t)strlen(s) < settingsTable.table[row].fieldSize) strcpy((char *)p, s);
}
EXPORT void PtPc_Update(ParamControl *pc, int32_t riseEvent, int32_t setDataFlag)
{
    (void)riseEvent; (void)setDataFlag;
    if (pc && pc->selected) memcpy(pc->committed, pc->working, (size_t)settingsTable.dataSize);
}

/* ------------------------------------------------------------------ entry points without effect here */

EXPORT void InitsDoFromMainThread(RC *rc) { (void)rc; }
EXPORT void SetScreenHwnd(RC *rc, void *hwnd) { (void)rc; (void)hwnd; }
EXPORT void UpdateScreen(RC *rc, PtRect *rect) { (void)rc; (void)rect; }
EXPORT void Snap(RC *rc) { (void)rc; }
EXPORT void LoadFromBitmapFile(RC *rc, const char *f) { (void)rc; (void)f; }
EXPORT void SaveToBitmapFile(RC *rc, const char *f) { (void)rc; (void)f; }
EXPORT void EvalElement(RC *rc, const char *n) { (void)rc; (void)n; }
EXPORT void GetResourceInfo(RC *rc, int32_t typ, const char *n, void *info, uint32_t size)
{
    (void)rc; (void)typ; (void)n;
    if (info) memset(info, 0, size);
}
EXPORT void LearnItem(RC *rc, const char *n) { (void)rc; (void)n; }
EXPORT void ReplaceString(RC *rc, const char *s, const char *o, const char *n) { (void)rc; (void)s; (void)o; (void)n; }
EXPORT void ScanIniFile(RC *rc) { (void)rc; }
EXPORT void ResetDatabase(RC *rc) { (void)rc; }
EXPORT void SavePrivateData(RC *rc) { (void)rc; }
EXPORT void RestorePrivateData(RC *rc) { (void)rc; }
EXPORT void SelectItem(RC *rc, const char *n) { (void)rc; (void)n; }
EXPORT void MouseDown(RC *rc, const char *n, int32_t x, int32_t y, int32_t k) { (void)rc; (void)n; (void)x; (void)y; (void)k; }
EXPORT void MouseMove(RC *rc, const char *n, int32_t x, int32_t y, int32_t k) { (void)rc; (void)n; (void)x; (void)y; (void)k; }
EXPORT void MouseUp(RC *rc, const char *n, int32_t x, int32_t y, int32_t k) { (void)rc; (void)n; (void)x; (void)y; (void)k; }
EXPORT void SetLogFilePath(RC *rc, const char *p) { (void)rc; (void)p; }
EXPORT void RunTool(const char *tool, const char *pp) { (void)tool; (void)pp; }
EXPORT void DebugSetBreakpoint(RC *rc, const char *id) { (void)rc; (void)id; }
EXPORT void DebugStart(RC *rc) { (void)rc; }
EXPORT void DebugStep(RC *rc) { (void)rc; }
EXPORT void DebugRun(RC *rc) { (void)rc; }
EXPORT void DebugStop(RC *rc) { (void)rc; }
EXPORT void DebugGetCurrentID(RC *rc, char *buf, uint32_t size) { (void)rc; copyOut(buf, (int)size, ""); }
EXPORT void MacroStart(RC *rc, const char *f) { (void)rc; (void)f; }
EXPORT void MacroStop(RC *rc) { (void)rc; }
EXPORT void MacroExecute(RC *rc, const char *f) { (void)rc; (void)f; }
EXPORT void MacroExecuteOnFiles(RC *rc, const char *m, const char *f) { (void)rc; (void)m; (void)f; }
